/*
 * Runs a search-and-list page for claim type records. The user's role XML decides which export
 * buttons are enabled. A search fills grdClaimType and keeps a second copy of the results in
 * Session["ds"]; the three navigators page from that copy, and both exports read it. Each
 * navigator click stores the page index, page count and row product in session.
 * btnSelectedRecord_Click, which a popup editor can trigger in the opener page, reads those values
 * to re-run the search and pick a page that still exists. Session["RowCount"] sets the page size,
 * and Session["LoginId"] picks the role file.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Office.Interop.Excel;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Xml;

public partial class ClaimType : System.Web.UI.Page
{
    Brands claimType = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    

    String connectionString;
    String Name, Alias;
    int Oldds, PageCount;
    string Group;

    string strLoginId;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each button disables itself on click to block a double submit, then fires its own
        // postback through the generated reference, since a disabled button would not post itself.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)(Session["LoginId"]);
        
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // A RowCount that is missing, zero or negative turns paging off, so the grid shows
            // every row on one page.
            int rowcount = Convert.ToInt32(Session["RowCount"]);
            if (rowcount > 0)
            {
                grdClaimType.AllowPaging = true;
                grdClaimType.PageSize = rowcount;
            }
            else
            {
                grdClaimType.AllowPaging = false;
            }

        }

        // The role file is per user (treeimgs\<LoginId>RoleAccess.XML) and is read on every
        // request, postbacks included. The export buttons are only enabled when a matching role
        // string is found in it.
        XmlTextReader RoleReader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        RoleReader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument RoleaccessXMLDoc = new XmlDocument();
        RoleaccessXMLDoc.Load(RoleReader);
        RoleReader.Close();

        XmlNode RoleNode = RoleaccessXMLDoc.DocumentElement;
        AddWithChildren(RoleNode, 1);

        // Role entries are matched by exact text, so a value that differs in case or spacing
        // enables nothing.
        foreach (ListItem objItem in lbNodes.Items)
        {
            switch (objItem.ToString())
            {
                case "ClaimType - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "ClaimType - ExportToText":
                    Text.Enabled = true;
                    break;
            }  // switch
        }  // foreach
    }

    /// <summary>
    /// Walks the XML tree depth first and adds every non-null node Value to lbNodes. Element nodes
    /// have a null Value, so only their text content is collected. Recursion only descends through
    /// element nodes, and intLevel grows by one per depth.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string blanks = new string(' ', 2 * intLevel);

        string strNodeValue = xnod.Value;
        if (strNodeValue != null)
        {
            strNodeValue = strNodeValue;
            lbNodes.Items.Add(strNodeValue);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {

            XmlNamedNodeMap attribColl = xnod.Attributes;

            foreach (XmlAttribute att in attribColl) { }

            if (xnod.HasChildNodes)
            {
                XmlNode currNode;
                for (currNode = xnod.FirstChild; currNode != null; currNode = currNode.NextSibling)
                {
                    AddWithChildren(currNode, intLevel + 1);
                }
            }
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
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
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdClaimType.ItemCommand += new DataGridCommandEventHandler(this.grdClaimType_ItemCommand);
        this.dgLeftNav.Command += new CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion


    protected void btnSearch_Click(object sender, EventArgs e)
    {
        // The stored criteria is removed before GetFilterString is called with the same key.
        // Export_Click later reads that key for its report header.
        Session.Remove("ClaimTypeCriteria");
        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "CLAIMTYPE";
        grdClaimType.DataSource = claimType.Search(connectionString, Name, Alias, Group);
        // Both the grid and the session restart at the first page, so a later
        // btnSelectedRecord_Click starts from page index 0.
        grdClaimType.CurrentPageIndex = 0;
        Session["ClaimTypePgIndex"] = 0;
        grdClaimType.DataBind();

        // Items.Count is read after DataBind, so it counts only the rows on the current page; zero
        // rows hide the navigators and export buttons.
        objGen.GetFilterString(Name, Alias, "ClaimTypeCriteria");
        btnSelectedRecord.Visible = true;
        if (grdClaimType.Items.Count > 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // The search runs a second time here, and this result is the one navigators and exports
        // use.
        Session["ds"] = claimType.Search(connectionString, Name, Alias, Group);
    }

    /// <summary>
    /// Any grid command opens AddNew.aspx in a small popup with Group=CLAIMTYPE and the row's
    /// CommandArgument as ID. Response.Write places the script ahead of the page markup.
    /// </summary>
    private void grdClaimType_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        String sRef = "AddNew.aspx?Group=CLAIMTYPE&ID=" + e.CommandArgument;
        String sScript="<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + sRef + "';mywin.focus();</script>";
        Response.Write(sScript);
    }

    private void txtName_TextChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Rebinds the grid from Session["ds"] at the page in CommandArgument, which must be a boxed
    /// int or the cast throws. It then stores the paging values that btnSelectedRecord_Click relies
    /// on. The ErrorLocation and ErrorPosition session keys record how far the handler got, and any
    /// exception is only logged.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ClaimType, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdClaimType.CurrentPageIndex = (int)e.CommandArgument;
            grdClaimType.DataSource = Session["ds"];
            grdClaimType.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["ClaimTypePgIndex"] = grdClaimType.CurrentPageIndex;
            Session["ClaimTypePgCount"] = grdClaimType.PageCount;
            Session["OldDataSet"] = grdClaimType.Items.Count;

            PageCount = Convert.ToInt32(Session["ClaimTypePgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);

            // Pages is the page count times the rows on the current page. For example, 3 pages
            // with 10 rows showing gives 30. btnSelectedRecord_Click compares the new record count
            // against this value.
            Session["Pages"] = PageCount * Oldds;


            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ClaimType, dgLeftNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, with its own log location; a change to one of the three
    /// handlers should be copied to the others.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ClaimType, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdClaimType.CurrentPageIndex = (int)e.CommandArgument;
            grdClaimType.DataSource = Session["ds"];
            grdClaimType.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["ClaimTypePgIndex"] = grdClaimType.CurrentPageIndex;
            Session["ClaimTypePgCount"] = grdClaimType.PageCount;
            Session["OldDataSet"] = grdClaimType.Items.Count;

            PageCount = Convert.ToInt32(Session["ClaimTypePgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);

            Session["Pages"] = PageCount * Oldds;


            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ClaimType, dgCenterNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as the other two navigator handlers.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ClaimType, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdClaimType.CurrentPageIndex = (int)e.CommandArgument;
            grdClaimType.DataSource = Session["ds"];
            grdClaimType.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
            Session["ClaimTypePgIndex"] = grdClaimType.CurrentPageIndex;
            Session["ClaimTypePgCount"] = grdClaimType.PageCount;
            Session["OldDataSet"] = grdClaimType.Items.Count;

            PageCount = Convert.ToInt32(Session["ClaimTypePgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);

            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ClaimType, dgRightNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Navigators and both export buttons are always shown or hidden together, so exports appear
    /// only when there are results.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    /// <summary>
    /// Session["ds"] is left as it was, so the hidden navigators and exports cannot page the old
    /// data until a new search.
    /// </summary>
    private void btnReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        grdClaimType.DataSource = null;
        grdClaimType.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void Export_Click(object sender, EventArgs e)
    {
        string sTempFileName = "";
        string sTempFolderName = string.Empty;
        string disfilename = string.Empty;
        string sScript = string.Empty;

        sTempFolderName = (string)Session["UserName"];

        // The name is the session UserName, a fixed tag, a timestamp and .xls. The hh format is a
        // 12-hour clock.
        disfilename = sTempFolderName + "ClaimTypeMaster" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        sTempFileName = Server.MapPath(disfilename);

        // Delete comes first because File.AppendText below would otherwise add the new content to
        // an existing file of the same name.
        if (File.Exists(sTempFileName))
        {
            File.Delete(sTempFileName);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        string sExcelContent = (exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["ClaimTypeCriteria"]
            , "", "", (DataSet)Session["ds"], true, true));

        StreamWriter sw = File.AppendText(sTempFileName);
        sw.WriteLine(sExcelContent);
        sw.Close();

        // Session["IsExcel"] must be set, since ToString is called on it directly; when it is true
        // the written file goes through SaveAsExcel.
        Boolean Result = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (Result == true)
        {
            objGen.SaveAsExcel(sTempFileName);
        }

        sScript = "<script language=JavaScript>window.open('" + disfilename + "','ClaimTypeMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The popup script is registered only once per request under the "clientScript" key.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
        }

    }

    /// <summary>
    /// Streams the results as a download named ClaimType.txt, with the content type
    /// "application/vnd.text". Response.Clear drops any page output first, and Response.End stops
    /// the request so no page markup follows the text.
    /// </summary>
    private void Text_Click(object sender, EventArgs e)
    {
        string fileName = "ClaimType.txt";
        String headerTable = "Claim Type";
        string attachment = "text";

        Export ExportPkg = new Export();

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);  //Notepad
        Response.Charset = "";
        Response.ContentType = "application/vnd." + attachment;

        string str = "";

        str = ExportPkg.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], headerTable, "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(str);

        Response.End();

        Export.Attributes.Add("onclick", "self.close()"); 
    }

    /// <summary>
    /// Re-runs the search and chooses a page index that is still valid after records were added or
    /// removed elsewhere. It relies on the paging values the navigators stored. A PgCount that was
    /// never stored converts to 0, which makes the previous-page bound -1.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ClaimType, BtnSelectedRecord_Click";
            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "CLAIMTYPE";
            Session["ErrorPosition"] = "Before Creating DataSet Object";
            DataSet dsSELECT = claimType.Search(connectionString, Name, Alias, Group);
            Session["ErrorPosition"] = "After Creating DataSet Object";
            grdClaimType.DataSource = dsSELECT.Tables["subgroupmaster"];
            Session["ErrorLocation"] = "After Setting DataSet To GrdClaimType DataGrid DataSource";
            Session["SessiondsSELECT"] = dsSELECT.Tables["subgroupmaster"].Rows.Count;
            int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            int ClaimTypePgIndex = Convert.ToInt32(Session["ClaimTypePgIndex"]);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            int ClaimTypepgCount = Convert.ToInt32(Session["ClaimTypePgCount"]);

            int ClaimTypepgCount_Previous = ClaimTypepgCount - 1;

            int Temp;
            // A RowCount of zero would make the modulo divide by zero, so Temp is forced to 0
            // instead.
            if (RowCount == 0)
                Temp = 0;
            else
                Temp = SessiondsSELECT % RowCount;

            int Pages = Convert.ToInt32(Session["Pages"]);

            // Fewer records than one page means only page 0 exists.
            if (SessiondsSELECT < RowCount)
            {
                grdClaimType.CurrentPageIndex = 0;
                grdClaimType.DataBind();
            }
            else if (ClaimTypePgIndex < ClaimTypepgCount_Previous )
            {
                grdClaimType.CurrentPageIndex = Convert.ToInt32(Session["ClaimTypePgIndex"]);
                grdClaimType.DataBind();
            }
            else if (Temp == 0)
            {
                int ClaimTypePgIndex_prev = ClaimTypePgIndex - 1;
                if (ClaimTypePgIndex_prev < 0)
                {
                    grdClaimType.CurrentPageIndex = Convert.ToInt32(Session["ClaimTypePgIndex"]);
                    grdClaimType.DataBind();
                }
                else
                {
                    // Equality keeps the page. For example, on index 1 of 2 full pages of 10,
                    // Pages is 20; with 20 records now, index 1 still exists.
                    if (SessiondsSELECT == Pages)
                    {
                        grdClaimType.CurrentPageIndex = ClaimTypePgIndex;
                        grdClaimType.DataBind();
                        Session["ClaimTypePgIndex"] = grdClaimType.CurrentPageIndex;

                    }
                    else
                    {
                        grdClaimType.CurrentPageIndex = ClaimTypePgIndex - 1;
                        grdClaimType.DataBind();
                        Session["ClaimTypePgIndex"] = grdClaimType.CurrentPageIndex;
                    }
                }
            }
            else
            {
                grdClaimType.CurrentPageIndex = Convert.ToInt32(Session["ClaimTypePgIndex"]);
                grdClaimType.DataBind();
            }

            if (grdClaimType.Items.Count > 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // The session copy is refreshed with yet another search, so later paging and exports
            // match the new records.
            Session["ds"] = claimType.Search(connectionString, Name, Alias, Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ClaimType, BtnSelectedRecord_Click", ex.ToString());
        }
    }
}
