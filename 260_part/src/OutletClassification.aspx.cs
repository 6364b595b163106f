/*
 * Searches the records of group "OUTLETCLASS" by name and alias, shows them in a paged DataGrid
 * and exports the same rows to an Excel-style file or a text download. Each search stores its
 * DataSet in Session["ds"]. The navigator handlers, both exports and the selected-record refresh
 * read it back from there, so a search has to run before any of them. Page_Load flattens the
 * login's role-access XML into lbNodes, and exact matches there enable the export buttons. The
 * navigator handlers save the page index, page count and rows on the shown page in the session.
 * btnSelectedRecord_Click uses those values to choose a page after it queries again.
 */
using System;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Web;
using System.Xml;

public partial class OutletClassification : System.Web.UI.Page
{
    #region DataMembers
    //create Instances of Classes
    Brands customerClass = new Brands();
    /// <summary>
    /// Shared helper for logging and for building the export content.
    /// </summary>
    Export exp = new Export();
    GenClass objGen = new GenClass();

    //Variable Dealration
    string connectionString, Name, Alias;
    /// <summary>
    /// Scratch values for the Session["Pages"] product. The page object is rebuilt on each request,
    /// so these fields hold nothing between postbacks.
    /// </summary>
    int Oldds, PageCount;
    string Group, strLoginId;
    #endregion

    #region Page_Load

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, because field values are lost between postbacks.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        if (!this.Page.IsPostBack)
        {
            navigatorSetting(false);
            // Convert.ToInt32 turns a missing Session["RowCount"] into 0. Zero or a negative value
            // switches paging off, so the whole result shows on one page. This runs only on the
            // first load.
            int gridsize = Convert.ToInt32(Session["RowCount"]);
            if (gridsize > 0)
            {
                grdOutletClass.AllowPaging = true;
                grdOutletClass.PageSize = gridsize;
            }
            else
            {
                grdOutletClass.AllowPaging = false;
            }
        }

        // Builds the file path from the login id, for example treeimgs\<LoginId>RoleAccess.XML. It
        // runs on every request, postbacks included. XmlResolver is set to null so external
        // resources named in the file are not resolved, and whitespace-only nodes are dropped
        // before the tree walk.
        string path = HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML");
        XmlTextReader reader = new XmlTextReader(path);
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode nod = doc.DocumentElement;
        AddWithChildren(nod, 1);

        // Only these two exact texts enable a button. Nothing here disables a button, so the
        // enabled state comes from these matches or from the markup.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "OutletClass - ExportToExcel":

                    this.Export.Enabled = true;
                    break;

                case "OutletClass - ExportToText":

                    Text.Enabled = true;
                    break;

            }
        }
    }


    /// <summary>
    /// Walks the tree depth-first through FirstChild and NextSibling. Each node whose Value is
    /// non-null is added to lbNodes in document order. Element nodes have a null Value, so the
    /// entries are their text, CDATA and comment contents, not element names.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        string spaces = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            string sname = string.Format("{0}", xnod.Value);
            lbNodes.Items.Add(sname);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap nodmap = xnod.Attributes;
            foreach (XmlNode nod in nodmap)
            {
            }
            if (xnod.HasChildNodes)
            {
                XmlNode child;
                child = xnod.FirstChild;
                while (child != null)
                {
                    AddWithChildren(child, intLevel + 1);
                    child = child.NextSibling;
                }
            }
        }
    }


    #endregion

    #region btnSearch_Click

    /// <summary>
    /// Runs Search for the two fields under the fixed group and binds the result from page 0. The
    /// page index is reset because a smaller result can have fewer pages than the old index, and
    /// DataGrid rejects a CurrentPageIndex outside its page range.
    /// </summary>
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "OUTLETCLASS";
        grdOutletClass.DataSource = customerClass.Search(connectionString, Name, Alias, Group);
        grdOutletClass.CurrentPageIndex = 0;
        grdOutletClass.DataBind();
        btnSelectedRecord.Visible = true;
        
        //for DataGridNavigator control1 
        if (grdOutletClass.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Search runs a second time, and this DataSet is the one the navigators, exports and later
        // page changes use.
        Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group);
    }
    #endregion

    #region Left data Grid Navigator

    /// <summary>
    /// Shows the page whose index comes in as the command argument. A non-int argument fails the
    /// cast, and the error is only logged. Rebinding comes from Session["ds"], so the database is
    /// not queried again.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            // These session entries mark how far the handler got, and they are overwritten at each
            // step.
            Session["ErrorLocation"] = "OutletClass, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdOutletClass.CurrentPageIndex = (int)e.CommandArgument;
            grdOutletClass.DataSource = Session["ds"];
            grdOutletClass.DataBind();

            Session["ErrorPosition"] = "After DataBinding";

            Session["CustClassPgIndex"] = grdOutletClass.CurrentPageIndex;
            Session["CustClassPgCount"] = grdOutletClass.PageCount;
            Session["OldDataSet"] = grdOutletClass.Items.Count;

            //Calculating Row Count For Pagination To Delete Recode Situation
            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Page count times the rows on the page just shown. For example, with page size 10, 3
            // pages and a last page of 4 rows, showing the last page stores 12 and showing a full
            // page stores 30.
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception err)
        {
            exp.WriteToLog("OutletClass, dgLeftNav_Command Function", err.ToString());
        }
    }

    #endregion

    #region Center data Grid Navigator

    /// <summary>
    /// Same steps as dgLeftNav_Command. Only the logged location text differs.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "OutletClass, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdOutletClass.CurrentPageIndex = (int)e.CommandArgument;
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
        catch (Exception err)
        {
            exp.WriteToLog("OutletClass, dgCenterNav_Command Function", err.ToString());
        }
    }

    #endregion

    #region Right data Grid Navigator

    /// <summary>
    /// Same steps as dgLeftNav_Command. Only the logged location text differs.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "OutletClass, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdOutletClass.CurrentPageIndex = (int)e.CommandArgument;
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
        catch (Exception err)
        {
            exp.WriteToLog("OutletClass, dgRightNav_Command Function", err.ToString());
        }
    }
    #endregion

    #region DataGridNavigator Control methods

    /// <summary>
    /// Shows or hides all three navigators and both export buttons together. Their Enabled state is
    /// set separately in Page_Load.
    /// </summary>
    private void navigatorSetting(Boolean bVal)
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
    /// Clears the inputs and binds a null source so the grid shows no rows. Session["ds"] is left
    /// unchanged.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        grdOutletClass.DataSource = null;
        grdOutletClass.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    #endregion

    #region ExportToExcel
    /// <summary>
    /// Names the file as user name + "_OutletClassMaster_" + a timestamp ("hh" is the 12-hour
    /// clock) + the session extension. It writes the file into the page's folder through
    /// AddExcelObject, then opens it in a new window with a startup script. Only OdbcException is
    /// caught here.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string strFileName = string.Empty;
        string strAppPath = string.Empty;
        string strExcelFileExt = string.Empty;

        Session["ErrorLocation"] = "Error in OutletClassification.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            // Convert.ToString gives "" for a missing session value, so the name then ends in a
            // bare ".".
            strExcelFileExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            //To Generate File
            strFileName = (string)Session["UserName"] + "_OutletClassMaster_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcelFileExt;
            string pageHead = string.Empty;
            // The heading comes from objGen.getPageHeading for this page's file name. The returned
            // content is what AddExcelObject writes to disk.
            pageHead = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            strAppPath = Server.MapPath(strFileName);
            //Generating Excel File
            exp.AddExcelObject(strAppPath, pageHead, strExcelFileExt);

            string strScript = @"<script language=JavaScript>window.open('" + strFileName + "','OutletClassMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script key "clientScript" is registered at most once per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (System.Data.Odbc.OdbcException odbEx)
        {
            exp.WriteToLog("OutletClassification.aspx.cs :Export_Click()", odbEx.ToString());
        }
    }
    #endregion

    #region TextFile
    /// <summary>
    /// Replaces the page response with the Export_To_Text output for Session["ds"], sent as an
    /// attachment named OutletClass.txt. Response.End then stops the request.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {

        string strFileName = "OutletClass.txt";
        string strPageName = "Outlet Class";
        string strModeType = "text";

        Export exp = new Export();
        Response.Clear();
        //To generate an attachment 
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strModeType;

        string strWriter = "";
        //To Generate File
        strWriter = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strPageName, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strWriter);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion

    #region btnSelectedRecord_Click

    /// <summary>
    /// Queries again and binds table "subgroupmaster", then picks a page from the row count Olds,
    /// the page size RowCount and the page index and count saved by the navigators. For example,
    /// with RowCount 10, saved index 2 and 3 pages, 25 rows give moddel 5 and page 2 stays. With 20
    /// rows, moddel is 0. If Session["Pages"] is 20, page 2 stays; if it is 15, page 1 is shown.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "OutletClass Class, BtnSelectedRecord_Click";

            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "OUTLETCLASS";
            Session["ErrorPosition"] = "Before Creating DataSet Object";
            DataSet selectDs = customerClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorPosition"] = "After Creating DataSet Object";

            grdOutletClass.DataSource = selectDs.Tables["subgroupmaster"];

            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";

            //Getting Datasource For Record Selection Initially To Total Deleting situation
            Session["SessiondsSELECT"] = selectDs.Tables["subgroupmaster"].Rows.Count;
            int Olds = Convert.ToInt32(Session["SessiondsSELECT"]);

            int pgindex = Convert.ToInt32(Session["CustClassPgIndex"]);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            int Pgcount = Convert.ToInt32(Session["CustClassPgCount"]);
            int curindex = Pgcount - 1;
            long moddel;

            // RowCount 0 means paging is off, and moddel is set to 0 here so the modulo never
            // divides by zero.
            if (RowCount == 0)
            {
                moddel = 0;
            }
            else
            {
                moddel = Olds % RowCount;
            }

            int Initialpages = Convert.ToInt32(Session["Pages"]);
            // Fewer rows than one page means only page 0 exists.
            if (Olds < RowCount)
            {
                grdOutletClass.CurrentPageIndex = 0;
                grdOutletClass.DataBind();
            }
            else if (pgindex < curindex)
            {
                grdOutletClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdOutletClass.DataBind();
            }
            else if (moddel == 0)
            {
                int previndex = pgindex - 1;
                // Saved index 0 has no earlier page to step back to.
                if (previndex < 0)
                {
                    grdOutletClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                    grdOutletClass.DataBind();
                }
                else if (Olds == Initialpages)
                {
                    grdOutletClass.CurrentPageIndex = pgindex;
                    grdOutletClass.DataBind();
                    Session["CustClassPgIndex"] = grdOutletClass.CurrentPageIndex;
                }
                else
                {
                    grdOutletClass.CurrentPageIndex = pgindex - 1;
                    grdOutletClass.DataBind();
                    Session["CustClassPgIndex"] = grdOutletClass.CurrentPageIndex;
                }
            }
            else
            {
                grdOutletClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdOutletClass.DataBind();
            }

            //for DataGridNavigator control 
            if (grdOutletClass.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // A third Search call refreshes Session["ds"] for later navigation and exports.
            Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";
        }
        catch (Exception err)
        {
            exp.WriteToLog("OutletClass Class, BtnSelectedRecord_Click", err.ToString());
        }
    }

    #endregion

    #region DataGrid_OnItemCommandEvent

    /// <summary>
    /// Builds the AddNew.aspx address with the group and the URL-encoded command argument. The
    /// address is also JavaScript-string-encoded, and a script written straight to the response
    /// opens it in a popup named AddNew.
    /// </summary>
    protected void grdOutletClass_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        string myId = "AddNew.aspx?Group=OUTLETCLASS&ID=" + HttpUtility.UrlEncode(Convert.ToString(e.CommandArgument));
        string s = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=250,left=270,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(myId) + "';mywin.focus();</script>";
        Response.Write(s);
    }
    #endregion
}
