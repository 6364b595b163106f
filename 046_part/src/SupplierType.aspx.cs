/*
 * Searches the SUPPLIERTYPE subgroups, shows them in a paged grid and exports the last result to
 * Excel or to text. Each search stores its DataSet in Session["ds"], and the three pager handlers,
 * both exports and the record refresh read it from there. The pager handlers also store the page
 * index, the page count and the rows shown. btnSelectedRecord_Click uses these to pick the page
 * after a record changes in the AddNew popup. On every request Page_Load flattens the login's role
 * access XML into lbNodes, and two of its entries enable the export buttons.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
public partial class SupplierType : System.Web.UI.Page
{
    private string connectionString;

    private string Name;
    private string Alias;
    private int Oldds;
    private int PageCount;
    private string Group;
    string strLoginId;

    /// <summary>
    /// Runs the subgroup search for every handler here, with the group name passed in.
    /// </summary>
    Brands objSupplierType = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    #region Page_Load
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself in the browser and then posts back through its own postback
        // reference, so a second click cannot submit again while the first is running.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        if (!this.Page.IsPostBack)
        {
            navigatorSetting(false);
            //-- load page size --
            int iRowCount = Convert.ToInt32(Session["RowCount"]);
            // The session RowCount sets the page size; zero or a missing entry turns paging off.
            if (iRowCount > 0)
            {
                grdSupplierType.AllowPaging = true;
                grdSupplierType.PageSize = iRowCount;
            }
            else
            {
                grdSupplierType.AllowPaging = false;
            }
            //-- end --
        }

        // The file is the session LoginId followed by RoleAccess.XML in the treeimgs folder, and
        // it is read on postbacks too; a missing file throws out of Page_Load.
        XmlTextReader xmlBasedReader = new XmlTextReader(Context.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

        xmlBasedReader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, external resources the file refers to are not fetched.
        xmlBasedReader.XmlResolver = null;

        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(xmlBasedReader);

        xmlBasedReader.Close();

        XmlNode rootNode = xmldoc.DocumentElement;

        AddWithChildren(rootNode, 1);

        // Only these two exact texts enable anything; every other entry is ignored.
        foreach (ListItem lItem in lbNodes.Items)
        {
            switch (lItem.ToString())
            {
                case "CustomerClass - ExportToExcel":

                    Export.Enabled = true;
                    break;

                case "CustomerClass - ExportToText":
                    Text.Enabled = true;
                    break;

            }
        }
    }
    #endregion
    #region AddWithChildren
    /// <summary>
    /// Walks the tree depth first and adds the Value of each node that has one; element nodes have
    /// a null Value, so the list receives the text content in document order.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strName = xnod.Value;

        if (strName != null)
        {
            lbNodes.Items.Add(strName);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
        }
    }
    #endregion
    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent attaches every event handler, Page_Load included, before base.OnInit
    /// runs.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();

        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdSupplierType.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdSupplierType_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    #region btnSearch_Click
    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        Session.Remove("SupplierClassCriteria");

        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "SUPPLIERTYPE";

        // The page index is reset to 0 so that a new result never opens on a page it may not have.
        grdSupplierType.DataSource = objSupplierType.Search(connectionString, Name, Alias, Group);
        grdSupplierType.CurrentPageIndex = 0;
        grdSupplierType.DataBind();

        // GetFilterString receives the key SupplierTypeCriteria, the same key Export_Click reads
        // for its criteria line.
        objGen.GetFilterString(Name, Alias, "SupplierTypeCriteria");

        btnSelectedRecord.Visible = true;

        if (grdSupplierType.Items.Count != 0) { navigatorSetting(true); }
        else { navigatorSetting(false); }
        
        // The search runs again for the session copy, which paging and exports bind to instead of
        // the grid's own source.
        Session["ds"] = objSupplierType.Search(connectionString, Name, Alias, Group);
    }
    #endregion
    #region grdSupplierType_ItemCommand
    private void grdSupplierType_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // The CommandArgument of the clicked row becomes the ID query value of the AddNew.aspx
        // popup.
        string Script = "AddNew.aspx?Group=SupplierType&ID=" + e.CommandArgument;

        string strLoad = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + Script + "';mywin.focus();</script>";

        // Response.Write puts the script ahead of the page markup; it opens a 400 by 175 window
        // named AddNew and navigates it to the edit page.
        Response.Write(strLoad);
    }
    #endregion
    #region txtName_TextChanged
    private void txtName_TextChanged(object sender, System.EventArgs e)
    {
    }
    #endregion
    #region dgLeftNav_Command
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            // ErrorLocation and ErrorPosition mark in session how far the handler got; nothing
            // here reads them back.
            Session["ErrorLocation"] = "SupplierType, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            // The command argument has to be a boxed int; any other type throws here, and the
            // catch only logs it, so the grid stays as it was.
            grdSupplierType.CurrentPageIndex = (int)e.CommandArgument;

            // Rebinding from the session copy avoids a new query; when Session["ds"] is empty the
            // grid binds to nothing.
            grdSupplierType.DataSource = Session["ds"];
            grdSupplierType.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierType.PageCount;
            Session["OldDataSet"] = grdSupplierType.Items.Count;
            PageCount = Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Pages multiplies the page count by the rows on the current page: 3 pages showing 10
            // rows give 30. btnSelectedRecord_Click compares the new row count with this product.
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierType, dgLeftNav_Command Function", ex.ToString());
        }
    }
    #endregion
    #region dgCenterNav_Command
    /// <summary>
    /// Works like dgLeftNav_Command and differs only in its log text.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierType, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdSupplierType.CurrentPageIndex = (int)e.CommandArgument;

            grdSupplierType.DataSource = Session["ds"];
            grdSupplierType.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierType.PageCount;
            Session["OldDataSet"] = grdSupplierType.Items.Count;
            PageCount = Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierType, dgCenterNav_Command Function", ex.ToString());
        }
    }
    #endregion
    #region dgRightNav_Command
    /// <summary>
    /// Works like dgLeftNav_Command and differs only in its log text.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierType, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdSupplierType.CurrentPageIndex = (int)e.CommandArgument;

            grdSupplierType.DataSource = Session["ds"];
            grdSupplierType.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierType.PageCount;
            Session["OldDataSet"] = grdSupplierType.Items.Count;
            PageCount = Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierType, dgRightNav_Command Function", ex.ToString());
        }
    }
    #endregion
    #region navigatorSetting
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }
    #endregion
    #region btnReset_Click
    /// <summary>
    /// Clears the criteria and empties the grid; Session["ds"] keeps the earlier result for later
    /// paging and exports.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";

        grdSupplierType.DataSource = null;
        grdSupplierType.DataBind();

        navigatorSetting(false);

        btnSelectedRecord.Visible = false;
    }
    #endregion
    #region Export_Click
    private void Export_Click(object sender, System.EventArgs e)
    {
        string Message = "";
        string filename = string.Empty;
        string Path = string.Empty;
        string Script = string.Empty;

        // Uses the same timestamped naming as the other exports, so a second export in the same
        // second replaces the first file.
        filename = Session["UserName"] + "_SupplierTypeMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        Path = Server.MapPath(filename);

        // Deleting first keeps AppendText from adding to an older file of the same name.
        if (System.IO.File.Exists(Path))
        {
            System.IO.File.Delete(Path);
        }

        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new System.Web.UI.HtmlTextWriter(stringWrite);

        // The heading comes from getPageHeading for this page's file name, and the criteria line
        // from Session["SupplierTypeCriteria"].
        Message = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["SupplierTypeCriteria"], "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter sw1 = System.IO.File.AppendText(Path);
        sw1.WriteLine(Message);
        sw1.Close();

        // Nothing in this handler is caught, so a missing IsExcel session entry throws out of the
        // click.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            objGen.SaveAsExcel(Path);
        }

        Script = "<script language=JavaScript>window.open('" + filename + "','SupplierTypeMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";



        // A response keeps only the first startup script registered under the key clientScript.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
        }

    }
    #endregion

    #region Text_Click
    private void Text_Click(object sender, System.EventArgs e)
    {
        string filename = "SupplierType.txt";
        string title = "Supplier Type";
        string type = "text";
        // This local Export hides the field of the same name inside this method.
        Export exp = new Export();

        Response.Clear();
        // The attachment header makes the browser save SupplierType.txt instead of displaying it.
        Response.AddHeader("content-disposition", "attachment;filename=" + filename);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + type;
        string stringWrite = "";
        // STRING VARIABLE IS USED TO SEND DATATABLE AND OTHER DETAILS TO EXPORT TEXT AND GET THE TEXT BACK
        stringWrite = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], title, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(stringWrite);
        // Response.End finishes the request here, so the rest of the page lifecycle does not run.
        Response.End();

        Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion

    #region btnSelectedRecord_Click
    /// <summary>
    /// Refreshes the grid after a record changed in the popup and picks the page index from the
    /// counts the pager handlers stored.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierType Type, BtnSelectedRecord_Click";

            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "SupplierType";

            Session["ErrorPosition"] = "Before Creating DataSet Object";

            DataSet oDS = objSupplierType.Search(connectionString, Name, Alias, Group);

            Session["ErrorPosition"] = "After Creating DataSet Object";

            // The search result must hold a table named subgroupmaster, and the grid binds only
            // that table.
            grdSupplierType.DataSource = oDS.Tables["subgroupmaster"];

            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";

            Session["SessiondsSELECT"] = oDS.Tables["subgroupmaster"].Rows.Count;

            int intSelectPageCnt = Convert.ToInt32(Session["SessiondsSELECT"]);
            int intPgIn = Convert.ToInt32(Session["supClassPgIndex"]);
            int intRwCnt = Convert.ToInt32(Session["RowCount"]);
            int intPgCnt = Convert.ToInt32(Session["supClassPgCount"]);
            int intPgCntMinus = intPgCnt - 1;
            int intPgMdl;
            // With paging off RowCount is 0, and the remainder is set to 0 so nothing is divided
            // by zero.
            if (intRwCnt == 0) { intPgMdl = 0; }
            else { intPgMdl = intSelectPageCnt % intRwCnt; }
            int intOldDs = Convert.ToInt32(Session["Pages"]);

            #region For Validation Ends Here
            // When there are fewer rows than one page holds, they all fit on page 0.
            if (intSelectPageCnt < intRwCnt)
            {
                grdSupplierType.CurrentPageIndex = 0;
                grdSupplierType.DataBind();
            }
            else if (intPgIn < intPgCntMinus)
            {
                // When the saved page comes before the last page, it is reused.
                grdSupplierType.CurrentPageIndex = Convert.ToInt32(Session["supClassPgIndex"]);
                grdSupplierType.DataBind();
            }
            else if (intPgMdl == 0)
            {
                // Reached when the row count is an exact multiple of the page size. With page size
                // 10 on saved index 2 of 3 pages and Pages 30, 30 rows keep index 2. With 20 rows
                // the count differs from 30, so the grid moves to index 1 because a third page no
                // longer exists.
                int intPg = intPgIn - 1;

                // On page 0 there is no earlier page, so the saved index is kept.
                if (intPg < 0)
                {
                    grdSupplierType.CurrentPageIndex = Convert.ToInt32(Session["supClassPgIndex"]);
                    grdSupplierType.DataBind();
                }
                else
                {
                    if (intSelectPageCnt == intOldDs)
                    {
                        grdSupplierType.CurrentPageIndex = intPgIn;
                        grdSupplierType.DataBind();
                        Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
                    }
                    else
                    {
                        grdSupplierType.CurrentPageIndex = intPgIn - 1;
                        grdSupplierType.DataBind();
                        Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
                    }
                }
            }
            else
            {
                // In the remaining case the last page still has rows, and the saved index is used.
                grdSupplierType.CurrentPageIndex = Convert.ToInt32(Session["supClassPgIndex"]);
                grdSupplierType.DataBind();
            }
            #endregion
            if (grdSupplierType.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // A fresh search refills Session["ds"] so that later paging and exports match the
            // rebuilt grid.
            Session["ds"] = objSupplierType.Search(connectionString, Name, Alias, Group);

            Session["ErrorLocation"] = "After Setting DataSet To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierType Type, BtnSelectedRecord_Click", ex.ToString());
        }
    }
    #endregion
}
