/*
 * Handles the item-size search page. It loads results into a paged DataGrid, pages through them,
 * and exports the last search to Excel or to a text download. On every request, Page_Load reads a
 * per-login XML file of granted rights and enables the export and sequence buttons only when
 * matching text is found. The search handlers store the result DataSet, filter text and paging
 * figures in the session. Export_Click, Text_Click and btnSelectedRecord_Click read those values
 * later, so a search has to run before they have data to work on.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Smile.net;
using System.Configuration;
using System.Data.Odbc;
using System.Xml;
using System.Data.Common;
using ExportToExcel;

public partial class frmItemSize : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    /// <summary>
    /// Writes the exports and also serves as the error logger in every catch block.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Its Search call, with the group "ITEMSIZE", supplies all grid and export data on this page.
    /// </summary>
    Brands itemSize = new Brands();
    GenClass objGen = new GenClass();
    private string connectionString;
    /// <summary>
    /// Hold the session page count and row count just long enough to compute Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    string strLoginId;
    /// <summary>
    /// The onclick scripts run on every request. Each one disables its button in the browser and
    /// then posts back, so a second click cannot send another request while the first is running.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        btnSequence.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSequence, "").ToString());

        strLoginId = (string)Session["LoginId"];

        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // Session["RowCount"] gives the page size. If it is zero or missing, paging is turned
            // off and all rows appear on one page.
            int r = Convert.ToInt32(Session["RowCount"]);
            if (r > 0)
            {
                grdItemSize.AllowPaging = true;
                grdItemSize.PageSize = r;
            }
            else
            {
                grdItemSize.AllowPaging = false;
            }
        }

        //To disable the Button is not assigned in rightfulness

        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId +"RoleAccess.XML"));// path to xml

        // The rights file is named after the login id and read on every request, including
        // postbacks, so the button states are rebuilt each time.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, the reader does not fetch any external DTD or entity the file refers
        // to.
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        System.Xml.XmlNode nodes = doc.DocumentElement;

        // Collects the text of every node into lbNodes. The switch below then turns matching texts
        // into enabled buttons.
        this.AddWithChildren(nodes, 1);

        // Only these three texts have any effect. Other rights in the file are collected but
        // ignored here.
        foreach (ListItem nod in lbNodes.Items)
        {
            switch (nod.ToString())
            {
                case "Size - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Size - ExportToText":
                    Text.Enabled = true;
                    break;
                case "Size - Sequence":
                    btnSequence.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Walks the tree depth-first and adds the Value of each node that has one. Element nodes have
    /// a null Value, so the entries come from their text children. Only element nodes are descended
    /// into.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string str;

        str = xnod.Value;

        if (str != null)
        {
            lbNodes.Items.Add(str);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (var xndChild = xnod.FirstChild; xndChild != null; xndChild = xndChild.NextSibling)
                {
                    this.AddWithChildren(xndChild, intLevel + 1);
                   
                }
            }
        }
    }
    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent attaches Page_Load and the click handlers, so it must run before
    /// base.OnInit lets the page lifecycle continue.
    /// </summary>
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
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.txtAlias.TextChanged += new System.EventHandler(this.txtAlias_TextChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdItemSize.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdItemSize_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    /// <summary>
    /// btnSearch_Click is call search mechanism in cs file.
    /// </summary>
    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        // The ErrorLocation and ErrorPosition session keys record where processing had got to, for
        // the site's error handling.
        Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before ConnectionString";
        string stName = txtName.Text;
        string stAlias = txtAlias.Text;
        string stGroup = "ITEMSIZE";
        // Cleared first, so a failed search leaves no filter text from an earlier search in the
        // exports.
        Session.Remove("ItemSizeCriteria");
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // A new result set always starts on the first page. Session["ItemSizePgIndex"] is kept
            // in step for btnSelectedRecord_Click.
            grdItemSize.CurrentPageIndex = 0;
            Session["ItemSizePgIndex"] = 0;
            grdItemSize.DataSource = itemSize.Search(connectionString, stName, stAlias, stGroup);
            grdItemSize.DataBind();
            // The key passed here is the same one Export_Click reads from the session as the
            // report's criteria text.
            objGen.GetFilterString(stName, stAlias, "ItemSizeCriteria");
            Session["ErrorPosition"] = "After grdItemSize.DataBind()";
        }
        catch (OdbcException errr)
        {
            exp.WriteToLog("ItemSize.aspx.cs:In btnSearch_Click() Function", errr.ToString());
        }
        btnSelectedRecord.Visible = true;
        // The navigator and export buttons are shown only when the bound page has rows.
        if (grdItemSize.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Searches again and keeps that DataSet in the session. Both export handlers read it
        // instead of the grid.
        Session["ds"] = itemSize.Search(connectionString, stName, stAlias, stGroup); ;
    }
    /// <summary>
    /// grdItem_ItemCommand is called on update or delete in the search page which with hyperlink.
    /// </summary>
    private void grdItemSize_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // The row's CommandArgument becomes the ID that AddNew.aspx opens in edit mode for the
        // ITEMSIZE group.
        string ss = "AddNew.aspx?Group=ITEMSIZE&ID=" + e.CommandArgument;
        string ScriptText = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=380,height=175,left=270,top=220');mywin.location.href='" + ss + "';mywin.focus();</script>";
        // Response.Write places the script ahead of the page markup, so the popup opens as soon as
        // the response loads.
        Response.Write(ScriptText);
    }

    /// <summary>
    /// btnReset_Click is for rest all the field's value of DataGrid and Ascx.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        // Clears the criteria and unbinds the grid, but leaves Session["ds"] in place.
        Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In btnReset_Click()";
        Session["ErrorPosition"] = "Before grdItemSize.DataBind()";

        //resetting the values of the Controls present in .ascx
        txtName.Text = "";
        txtAlias.Text = "";

        //relesing the binding present in the DataGrid
        grdItemSize.DataSource = null;
        try
        {
            grdItemSize.DataBind();
            Session["ErrorPosition"] = "After grdItemSize.DataBind()";
        }
        catch (OdbcException errr)
        {
            exp.WriteToLog("ItemSize.aspx.cs:In btnReset_Click() Function", errr.ToString());

        }
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// navigatorSetting() is making navigator visible true or false.
    /// </summary>
    /// <param name="bVal">
    /// Execution flag.
    /// </param>
    private void navigatorSetting(bool bVal)
    {
        // Controls visibility only. Whether Export and Text can be clicked is still decided by the
        // rights check in Page_Load.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    /// <summary>
    /// dgLeftNav_Command() is call leftnavigator click mechanism.
    /// </summary>
    /// <param name="source">
    /// Source object.
    /// </param>
    /// <param name="e">
    /// DataGrid navigation event object.
    /// </param>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The three navigator handlers differ only in their log and error text. Each rebinds the
        // requested page and refreshes the paging figures in the session.
        Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In dgLeftNav_Command()";
        Session["ErrorPosition"] = "Before connectionString";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The CommandArgument carries the zero-based page index to show.
            grdItemSize.CurrentPageIndex = (int)e.CommandArgument;
            grdItemSize.DataSource = itemSize.Search(connectionString, txtName.Text, txtAlias.Text, "ITEMSIZE");
            grdItemSize.DataBind();
            Session["ErrorPosition"] = "Before grdItemSize.DataBind()";
        }
        catch (OdbcException errr)
        {
            exp.WriteToLog("ItemSize.aspx.cs:In dgLeftNav_Command() Function", errr.ToString());
        }
        // These figures let btnSelectedRecord_Click decide which page to return to after a
        // refresh.
        Session["ItemSizePgIndex"] = grdItemSize.CurrentPageIndex;
        Session["ItemSizePgCount"] = grdItemSize.PageCount;
        Session["OldDataSet"] = grdItemSize.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemSizePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // This is the page count times the rows on the page now shown. With a page size of 10 and
        // 25 rows, moving to the last page (5 rows) gives 3 * 5 = 15, while any full page gives
        // 30.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// dgCenterNav_Command() is call CenterNavigator click mechanism.
    /// </summary>
    /// <param name="source">
    /// Source object.
    /// </param>
    /// <param name="e">
    /// DataGrid navigation event object.
    /// </param>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In dgCenterNav_Command()";
        Session["ErrorPosition"] = "Before connectionString";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            grdItemSize.CurrentPageIndex = (int)e.CommandArgument;
            grdItemSize.DataSource = itemSize.Search(connectionString, txtName.Text, txtAlias.Text, "ITEMSIZE");
            grdItemSize.DataBind();
        }
        catch (OdbcException errr)
        {
            exp.WriteToLog("ItemSize.aspx.cs:In dgCenterNav_Command() Function", errr.ToString());
        }
        Session["ItemSizePgIndex"] = grdItemSize.CurrentPageIndex;
        Session["ItemSizePgCount"] = grdItemSize.PageCount;
        Session["OldDataSet"] = grdItemSize.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemSizePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// dgRightNav_Command() is call RightNavigator click mechanism.
    /// </summary>
    /// <param name="source">
    /// Source object.
    /// </param>
    /// <param name="e">
    /// DataGrid navigation event object.
    /// </param>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In dgRightNav_Command()";
        Session["ErrorPosition"] = "Before connectionString";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            grdItemSize.CurrentPageIndex = (int)e.CommandArgument;
            grdItemSize.DataSource = itemSize.Search(connectionString, txtName.Text, txtAlias.Text, "ITEMSIZE");
            grdItemSize.DataBind();
        }
        catch (OdbcException errr)
        {
            exp.WriteToLog("ItemSize.aspx.cs:In dgRightNav_Command() Function", errr.ToString());
        }
        Session["ItemSizePgIndex"] = grdItemSize.CurrentPageIndex;
        Session["ItemSizePgCount"] = grdItemSize.PageCount;
        Session["OldDataSet"] = grdItemSize.Items.Count;
        PageCount = Convert.ToInt32(Session["ItemSizePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void txtAlias_TextChanged(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Export_Click() is calling export to excel call from class file.
    /// </summary>

    private void Export_Click(object sender, System.EventArgs e)
    {
        // Writes the export to ItemSize<SessionID>.xls in the page folder and opens it in a new
        // browser window.
        String strhead1 = "Item Size";
        String studetails = "";

        string head, head1, details;
        string estimate;
        head = head1 = details = string.Empty;
        // Including the session id keeps users' files apart, and each user's next export reuses
        // the same name.
        string xlsName = "ItemSize" + Session.SessionID + ".xls";
        head1 = Server.MapPath(xlsName);
        // The old file is deleted because AppendText would otherwise add the new report after the
        // previous one.
        if (System.IO.File.Exists(head1))
            System.IO.File.Delete(head1);
        System.IO.StringWriter sw = new System.IO.StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);

        // Uses the DataSet and criteria text saved by the last search.
        estimate = studetails = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strhead1, (String)Session["ItemSizeCriteria"], "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter str = System.IO.File.AppendText(head1);
        str.WriteLine(studetails);
        str.Close();
        // Session["IsExcel"] decides whether the written file is also converted by SaveAsExcel.
        var exportToExcel = Convert.ToBoolean(Session["IsExcel"].ToString());


        if (exportToExcel == true)
        {
            objGen.SaveAsExcel(head1);
        }

        // Btn sequence and this handler use the same startup script key, so only the first one
        // registered in a request is emitted.
        String strScript = "<script language=JavaScript>window.open('" + xlsName + "','ItemSize','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
    }

    /// <summary>
    /// Text_Click() is calling export to text call from class file.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        // Sends the last search result as a ItemSize.txt attachment instead of rendering the page.
        String strFile = "ItemSize.txt";
        String strhead1 = "Item Size";
        // setting the ContentType
        String strtest = "text";
        Export exp = new Export();
        // Clears any buffered page output so the download holds only the exported text.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFile);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strtest;
        //calling Export_To_Text() from included class 
        string strValue = "";
        strValue = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strhead1, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strValue);
        // Response.End stops the request here, so the page itself is not rendered after the
        // download.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Runs the search again with the current criteria and picks a page index that still exists.
    /// This matters when rows were changed in the AddNew popup since the grid was last bound.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSize.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before connectionString";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string stName = txtName.Text;
            string stAlias = txtAlias.Text;
            string stGroup = "ITEMSIZE";

            DataSet dsSELECT = itemSize.Search(connectionString, stName, stAlias, stGroup);
            // Search results are read from the "subgroupmaster" table of the returned DataSet.
            grdItemSize.DataSource = dsSELECT.Tables["subgroupmaster"];
            Session["SessiondsSELECT"] = dsSELECT.Tables["subgroupmaster"].Rows.Count;

            // DSID is the new row count and PgIndex is the page last shown. RowCount is the page
            // size, and IntPgIndex is the last page index from the previous bind.
            int DSID = Convert.ToInt32(Session["SessiondsSELECT"]);
            int PgIndex = Convert.ToInt32(Session["ItemSizePgIndex"]);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            int PageIndex = Convert.ToInt32(Session["ItemSizePgCount"]);
            int IntPgIndex = PageIndex - 1;
            int Div = 0;
            if (RowCount == 0)
            {
                Div = 0;
            }
            else
            {
                // Div is zero when the rows fill their pages exactly. It is also forced to zero
                // when paging is off, which avoids dividing by zero.
                Div = DSID % RowCount;
            }
            int SessionPages = Convert.ToInt32(Session["Pages"]);
            // If the rows fit on fewer than one full page, the grid goes back to page 0.
            if (DSID < RowCount)
            {
                grdItemSize.CurrentPageIndex = 0;
                grdItemSize.DataBind();
                Session["ErrorPosition"] = "After grdItemSize.DataBind()";
            }
            else if (PgIndex < IntPgIndex)
            {

                // A page before the old last page still exists, so the same page is kept.
                grdItemSize.CurrentPageIndex = Convert.ToInt32(Session["ItemSizePgIndex"]);
                grdItemSize.DataBind();
                Session["ErrorPosition"] = "After grdItemSize.DataBind()";

            }
            else if (Div == 0)
            {
                // The rows now fill pages exactly while the user was on the last page, so that
                // page may have been emptied.
                int NextPgIndex = (PgIndex - 1);

                if (NextPgIndex < 0)
                {
                    grdItemSize.CurrentPageIndex = Convert.ToInt32(Session["ItemSizePgIndex"]);
                    grdItemSize.DataBind();
                    Session["ErrorPosition"] = "After grdItemSize.DataBind()";
                }
                else
                {
                    // If the count still equals Session["Pages"], the last page was full and no
                    // rows were removed, so it is kept. For example, 30 rows at 10 per page stays
                    // on page 2.
                    if (DSID == SessionPages)
                    {
                        grdItemSize.CurrentPageIndex = PgIndex;
                        grdItemSize.DataBind();
                        Session["ErrorPosition"] = "After grdItemSize.DataBind()";
                        Session["ItemSizePgIndex"] = grdItemSize.CurrentPageIndex;
                    }
                    else
                    {
                        // Otherwise the last page has emptied. For example, 21 rows at 10 per page
                        // with 1 row on page 2 gives Pages = 3. If that row is deleted, there are
                        // 20 rows and 20 ≠ 3, so the grid moves back to page 1.
                        grdItemSize.CurrentPageIndex = PgIndex - 1;
                        grdItemSize.DataBind();
                        Session["ErrorPosition"] = "After grdItemSize.DataBind()";
                        Session["ItemSizePgIndex"] = grdItemSize.CurrentPageIndex;
                    }
                }
            }
            else
            {
                // There is a partial last page, so the stored index is still valid and is kept.
                grdItemSize.CurrentPageIndex = Convert.ToInt32(Session["ItemSizePgIndex"]);
                grdItemSize.DataBind();
                Session["ErrorPosition"] = "After grdItemSize.DataBind()";
            }
            if (grdItemSize.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // The exports are refreshed to match the data that was just rebound.
            Session["ds"] = itemSize.Search(connectionString, stName, stAlias, stGroup); ;
        }
        catch (OdbcException errr)
        {
            exp.WriteToLog("ItemSize.aspx.cs:In btnSelectedRecord_Click() Function", errr.ToString());
        }
    }

    /// <summary>
    /// Asks the browser to run its popup function with Sequence.aspx. It uses the same
    /// "clientScript" key as the Excel export.
    /// </summary>
    protected void btnSequence_Click(object sender, System.EventArgs e)
    {
        string popupScript = "<script language=JavaScript>javascript:popup('Sequence.aspx');</script>";
        if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            this.Page.ClientScript.RegisterStartupScript(GetType(), "clientScript", popupScript);
    }
}
