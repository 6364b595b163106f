/*
 * Searches outlet-class records by name and alias, shows them in a paged grid, and exports the
 * result to Excel or text. Page_Load reads the page size from session and loads a per-login XML
 * file into lbNodes, and the export buttons are enabled only when matching entries appear there.
 * The search stores its DataSet in Session["ds"], which the three navigators, both exports and the
 * selected-record refresh read back. The navigators also save page index, page count and a row
 * product in session, which btnSelectedRecord_Click uses to choose a page after the data changes,
 * so a search must run before paging or exporting.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class OutletClassification : System.Web.UI.Page
{
    #region " Variable Declaration "
    /// <summary>
    /// Fields do not survive postbacks, so each request sets connectionString in Page_Load and
    /// anything needed across requests is kept in Session.
    /// </summary>
    private string connectionString;
    private Brands customerClass = new Brands();
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    private string Name;
    private string Alias;
    /// <summary>
    /// Oldds and PageCount only hold values while Session["Pages"] is computed in the navigator
    /// handlers.
    /// </summary>
    private int Oldds; 
    private int PageCount;
    private string Group;
    private string strLoginId;

    #endregion

    #region " Page Load "

    protected void Page_Load(object sender, System.EventArgs e)
    {
        //Retrieving The Connection String From Web.Config File
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // If the session has no login id, the concatenation below treats null as empty and the
        // path ends in just "RoleAccess.XML".
        strLoginId= (string)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            // Navigators and export buttons stay hidden until a search returns rows.
            navigatorSetting(false);
            //Setting No Of Records To Be Shown In The Grid
            int rowCount;
            rowCount = System.Convert.ToInt32(Session["RowCount"]);

            // A missing RowCount converts to 0, which turns paging off so every row shows on one
            // page.
            if (rowCount > 0)
            {
                grdOutletClass.AllowPaging = true;
                grdOutletClass.PageSize = rowCount;
            }
            else
            {
                grdOutletClass.AllowPaging = false;
            }
        }

        // This runs on every request, postbacks included, not only on first load.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, the reader does not fetch external resources such as DTDs while
        // parsing.
        reader.XmlResolver = null;
        XmlDocument xDoc = new XmlDocument();
        xDoc.Load(reader);
        reader.Close();
        XmlNode xNod = xDoc.DocumentElement;
        // Only nodes with a non-null Value reach lbNodes, so element names are skipped and their
        // text content is listed.
        AddWithChildren(xNod, 1);
        // Matching is exact and case-sensitive, so an entry must equal the whole case label to
        // enable its button.
        foreach (ListItem liItem in lbNodes.Items)
        {
            switch (liItem.ToString())
            {
                case "OutletClass - ExportToExcel":
                    this.Export.Enabled = true;
                    break;

                case "OutletClass - ExportToText":
                    this.Text.Enabled = true;
                    break;
            }
        }
    }
    //*-------------------------------------------*
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Walks the tree depth first, adding each node's value before visiting its children in
        // document order.
        XmlNode xnodWorking;

        // Value is null for elements and holds the text for text, CDATA and comment nodes, so for
        // an element whose text is "OutletClass - ExportToExcel" that string is added when its
        // text child is visited.
        string strText = xnod.Value;
        if (strText != null)
        {
            strText = strText.ToString();
            lbNodes.Items.Add(strText);
        }

        // Only elements are descended into, and attributes are not child nodes, so attribute
        // values are never listed.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                xnodWorking = xnod.FirstChild;
                while (xnodWorking != null)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                    xnodWorking = xnodWorking.NextSibling;
                }
            }
        }
    }
    #endregion

    //This Event Is Fired When The Search Button Is Clicked
    protected void btnSearch_Click(object sender, System.EventArgs e)
    {

        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "OUTLETCLASS";

        // The grid binds this result, while the DataSet kept in Session["ds"] comes from a second
        // call with the same arguments below.
        grdOutletClass.DataSource = customerClass.Search(connectionString, Name, Alias, Group); ;
        // Resetting to page 0 before binding matters because DataGrid throws when CurrentPageIndex
        // is past the last page of a smaller result.
        grdOutletClass.CurrentPageIndex = 0;
        Session["CustClassPgIndex"] = 0;
        grdOutletClass.DataBind();
        btnSelectedRecord.Visible = true;

        // Items.Count counts only rows on the shown page, so zero here means the search found
        // nothing.
        if (grdOutletClass.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        // Navigators, exports and the selected-record refresh all read this DataSet instead of
        // querying again.
        Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group);
    }

    #region " Three Navigator Setting - Left,Center and Right "

    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        //Showing The Respective Records Of The Selected Page In Left Navigator In The DataGrid

        try
        {
            // These session entries record how far the method got before any failure.
            Session["ErrorLocation"] = "OutletClass, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            // A direct cast needs CommandArgument to box an int; anything else throws
            // InvalidCastException, which is logged below.
            grdOutletClass.CurrentPageIndex = (int)(e.CommandArgument);
            grdOutletClass.DataSource = Session["ds"];
            grdOutletClass.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdOutletClass.CurrentPageIndex;
            Session["CustClassPgCount"] = grdOutletClass.PageCount;
            Session["OldDataSet"] = grdOutletClass.Items.Count;
            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Pages is page count times rows on the shown page; with 23 rows and page size 10,
            // page 0 gives 3×10=30 and the last page gives 3×3=9.
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";


        }
        catch (Exception Ex)
        {
            // The exception is logged and swallowed, leaving the grid as it was last bound.
            exp.WriteToLog("OutletClass, dgLeftNav_Command Function", Ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as the left navigator; only the logged location differs.
    /// </summary>
    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        //Showing The Respective Records Of The Selected Page In Center Navigator In The DataGrid

        try
        {
            Session["ErrorLocation"] = "OutletClass, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdOutletClass.CurrentPageIndex = (int)(e.CommandArgument);
            grdOutletClass.DataSource = Session["ds"];
            grdOutletClass.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdOutletClass.CurrentPageIndex;
            Session["CustClassPgCount"] = grdOutletClass.PageCount;
            Session["OldDataSet"] = grdOutletClass.Items.Count;
            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("OutletClass, dgCenterNav_Command Function", Ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as the left navigator; only the logged location differs.
    /// </summary>
    protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        //Showing The Respective Records Of The Selected Page In Right Navigator In The DataGrid

        try
        {
            Session["ErrorLocation"] = "OutletClass, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdOutletClass.CurrentPageIndex = (int)(e.CommandArgument);
            grdOutletClass.DataSource = Session["ds"];
            grdOutletClass.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdOutletClass.CurrentPageIndex;
            Session["CustClassPgCount"] = grdOutletClass.PageCount;
            Session["OldDataSet"] = grdOutletClass.Items.Count;
            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";


        }
        catch (Exception Ex)
        {
            exp.WriteToLog("OutletClass, dgRightNav_Command Function", Ex.ToString());
        }
    }

    #endregion

    /// <summary>
    /// Controls visibility only; whether an export button is enabled is set separately from the
    /// role list in Page_Load.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    //This Event Is Called When The Reset Button Is Clicked
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        // Session["ds"] and the saved page state are left unchanged by a reset.
        txtName.Text = "";
        txtAlias.Text = "";
        grdOutletClass.DataSource = null;
        grdOutletClass.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    protected void Export_Click(object sender, System.EventArgs e)
    {
        string filename = string.Empty;

        string path = string.Empty;

        string strFileExtension = string.Empty;

        Session["ErrorLocation"] = "Error in OutletClassification.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            // A missing extension becomes an empty string, leaving the file name ending in a dot.
            strFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The stamp uses MMM for the abbreviated month name and hh for the 12-hour clock.
            filename = (string)Session["UserName"] + "_OutletClassMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExtension;

            string strScript = string.Empty;

            // Builds the workbook content as a string from the session DataSet, with the company
            // name from config and a heading looked up by this page's file name.
            strScript = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);
            
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // The file is written beside the page, so the relative name in the script below opens
            // it in the browser.
            path = Server.MapPath(filename);

            exp.AddExcelObject(path, strScript, strFileExtension);
            string strScr = "<script language=JavaScript>window.open('"
                        + filename
                        + "','OutletClassMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
           
            // The key lets the script register only once per request.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScr);
            }
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("OutletClassification.aspx.cs :Export_Click()", ex.ToString());
        }
    }

    protected void Text_Click(object sender, System.EventArgs e)
    {
        string file = "OutletClass.txt";
        string title = "Outlet Class";
        string ctype = "text";

        // Content type becomes "application/vnd.text" and the browser is told to save the body as
        // OutletClass.txt.
        Export objEx = new Export();
        Response.Clear();

        Response.AddHeader("content-disposition", "attachment;filename=" + file);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + ctype;

        string str_Exp = "";
        str_Exp = objEx.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings.Get("CompName"), title, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(str_Exp);
        // Response.End stops page processing, so no page markup follows the exported text.
        Response.End();

        this.Export.Attributes.Add("onclick", "self.close()");

    }

    /// <summary>
    /// Reruns the search and picks a page that still exists after records are added, edited or
    /// deleted in the details window.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        //Showing Record After Inserting, Updating Or Deleting Records Based On Conditions
        try
        {
            Session["ErrorLocation"] = "OutletClass Class, BtnSelectedRecord_Click";
            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "OUTLETCLASS";
            Session["ErrorPosition"] = "Before Creating DataSet Object";

            DataSet ds = customerClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorPosition"] = "After Creating DataSet Object";
            // If the DataSet has no "subgroupmaster" table, Tables returns null and the Rows
            // access below throws, which is logged.
            grdOutletClass.DataSource = ds.Tables["subgroupmaster"];
            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";
            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;

            int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            int CustClassPgIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            int CustClassPgCount = Convert.ToInt32(Session["CustClassPgCount"]);
            // intCount is the last page index from the most recent navigation.
            int intCount = CustClassPgCount - 1;
            int intRow;

            if (RowCount == 0)
            { intRow = 0; }
            else
            {
                // intRow is the number of rows on a partial last page; 0 means the total is an
                // exact multiple of the page size.
                intRow = SessiondsSELECT % RowCount;
            }

            int Pages = Convert.ToInt32(Session["Pages"]);

            // Fewer rows than one page means only page 0 exists; with RowCount 0 this test is
            // false because the count cannot be negative.
            if (SessiondsSELECT < RowCount)
            {
                grdOutletClass.CurrentPageIndex = 0;
                grdOutletClass.DataBind();
            }
            else if (CustClassPgIndex < intCount)
            {
                // The saved page was before the last, so it still exists and is kept.
                grdOutletClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdOutletClass.DataBind();
            }
            else if (intRow == 0)
            {

                // The last page was the one shown and now holds a full page, so the stored Pages
                // value decides whether to step back.
                int intPg;
                intPg = CustClassPgIndex - 1;
                // A negative value means the saved page is page 0, which always exists.
                if (intPg < 0)
                {
                    grdOutletClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                    grdOutletClass.DataBind();
                }
                else
                {
                    // After an edit of 30 rows with page size 10 seen on page 2, Pages is 3×10=30
                    // and equals the count, so page 2 is kept.
                    if (SessiondsSELECT == Pages)
                    {
                        grdOutletClass.CurrentPageIndex = CustClassPgIndex;
                        grdOutletClass.DataBind();
                        Session["CustClassPgIndex"] = grdOutletClass.CurrentPageIndex;
                    }
                    else
                    {
                        // With 21 rows the last page held 1, so Pages was 3; after a delete leaves
                        // 20, 20≠3 and the grid moves to page 1, as page 2 no longer exists.
                        grdOutletClass.CurrentPageIndex = (CustClassPgIndex - 1);
                        grdOutletClass.DataBind();
                        Session["CustClassPgIndex"] = grdOutletClass.CurrentPageIndex;
                    }
                }
            }
            else
            {
                // A partial last page is still there, for example 25 rows leaving 5, so the saved
                // index is kept.
                grdOutletClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdOutletClass.DataBind();
            }

            // An empty page after rebinding hides the navigators and export buttons.
            if (grdOutletClass.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // Stores a fresh result so later paging and exports match what is now in the database.
            Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("OutletClass Class, BtnSelectedRecord_Click", Ex.ToString());
        }
    }

    //This Event Is Fired When The Edit Column Is Clicked
    protected void grdOutletClass_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {

        //Opens The Details Form In a New Window. Also The id is send to the details Form
        string url = "AddNew.aspx?Group=OUTLETCLASS&ID=" + e.CommandArgument;
        // The script goes into the response ahead of the page markup; it opens or reuses a window
        // named AddNew and loads the details page with the clicked row's CommandArgument as ID.
        string windowAttributes = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=250,left=270,top=220');mywin.location.href='"
                                 + url
                                 + "';mywin.focus();</script>";
        Response.Write(windowAttributes);

    }
}
