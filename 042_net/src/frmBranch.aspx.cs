/*
 * Runs a branch search page: it finds rows of subgroupmaster whose GroupId is 'BRANCH' by name and
 * alias, pages through them, opens an edit window for a row, and exports the results to Excel or
 * text. Every request reads a per-login role XML file and turns on the export buttons only when
 * matching entries appear in it. A search stores its DataSet in Session["ds"]; the pager handlers
 * and both exports read that key, so a search must run before any of them. The session keys for
 * page index, page count and the Pages product are written by the search and pager handlers and
 * read back by btnSelectedRecord_Click to choose the page to show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using Smile.net;

public partial class frmBranch : System.Web.UI.Page
{
    string connectionString;
    /// <summary>
    /// PageCount and Oldds only carry the session page count and the row count of the current page
    /// inside the pager handlers.
    /// </summary>
    int PageCount;
    int Oldds;
    string strLoginId, strAreaId;
  
    /// <summary>
    /// Opened and closed inside Search1; the finally block there closes the connection after the
    /// adapter fills the DataSet.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcDataAdapter da;
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    Branch branch = new Branch();
   
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Disabling the button in the browser before it posts back stops a second click from
        // submitting the same request twice; these attributes are set again on every load.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // Convert.ToInt32 turns a missing RowCount into 0, so with no configured row count the
            // grid shows every row on one page.
            int iOriginalPageSize = Convert.ToInt32(Session["RowCount"]);
            if (iOriginalPageSize > 0)
            {
                grdBranch.AllowPaging = true;
                grdBranch.PageSize = iOriginalPageSize;                
            }
            else
                grdBranch.AllowPaging = false;
        }
        // The role file is named after the login id, so each user gets their own set of allowed
        // actions.
        XmlTextReader xtr = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xtr.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver the reader does not fetch external resources that the file refers to.
        xtr.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(xtr); xtr.Close();
        XmlNode rootnode = doc.DocumentElement;
        AddWithChildren(rootnode, 1);        
        // Each entry found in the role file is compared whole; only the two exact strings below
        // enable the Excel and text buttons.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "Branch - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Branch - ExportToText":
                    Text.Enabled = true;
                    break;                
            }           

        }
      
    }

    /// <summary>
    /// Walks the tree depth first and adds every node that has a Value (text, CDATA, comments and
    /// the like) to lbNodes; element nodes have a null Value and are only descended into.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string nodevalue = xnod.Value;
        if (nodevalue != null)
        {
            lbNodes.Items.Add(nodevalue);
        }
        
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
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
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdBranch.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdBranch_ItemCommand);
        this.grdBranch.SelectedIndexChanged += new System.EventHandler(this.grdBranch_SelectedIndexChanged);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion



    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            Session.Remove("BranchCriteria");

            // A new result set can have fewer pages than the old one, so paging restarts at the
            // first page.
            grdBranch.CurrentPageIndex=0;
            // fill the datagrid
            DataSet ds = Search1(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
            grdBranch.DataSource = ds;
            grdBranch.DataBind();
            Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
            Session["BranchPgCount"] = grdBranch.PageCount;
            // Pages is the page count times the rows on the current page; for example 3 pages with
            // 10 rows shown gives 30.
            Session["OldDataSet"] = grdBranch.Items.Count;
            Session["Pages"] = grdBranch.PageCount * grdBranch.Items.Count;
            //FilterCriteria
            cmGen.GetFilterString(txtName.Text.Trim(), txtAlias.Text.Trim(), "BranchCriteria");

            btnSelectedRecord.Visible = true;
            Session["ErrorPosition"] = "After binding of the Branch DataGrid()";

            if (grdBranch.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);
            // This DataSet is what the pager handlers and both exports bind or export later,
            // without running the query again.
            Session["ds"] = ds;
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught; the grid then keeps whatever it showed before.
            exp.WriteToLog("Branch btnSearch_Click Function", ex.ToString());
        }
    }

    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        // Binding null clears the grid rows; the navigators and export buttons are hidden with
        // them.
        grdBranch.DataSource = null;
        grdBranch.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// Shows or hides the three pager controls and both export buttons together, so exports are
    /// offered only when there are results.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int, because the cast does not convert other types.
        grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();

        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;

        // These lines repeat the Pages product from btnSearch_Click for the page just shown; on a
        // last page with 4 rows of 3 pages it becomes 12.
        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();

        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;

        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();

        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;

        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void grdBranch_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // Column selection for opening a new window
        string NavigateWindowpath = "AddNew.aspx?Group=BRANCH&ID=" + e.CommandArgument;
        // The row's CommandArgument becomes the ID query value, and the script is written straight
        // into the response ahead of the page markup.
        string strScript = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + NavigateWindowpath + "';mywin.focus();</script>";
        Response.Write(strScript);
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        string strExportHead = "";
        string saveUploadedPath = string.Empty;
        string strFileURL = string.Empty;
        string strPath = string.Empty;
        //Get Branch Info in Excel Format

        saveUploadedPath = (string)Session["UserName"] + "_BranchMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strFileURL = saveUploadedPath;
        strPath = Server.MapPath(strFileURL);
        //Delete old file
        if (System.IO.File.Exists(strPath) == true)
            System.IO.File.Delete(strPath);

        // The sheet is built from Session["ds"] and the criteria saved by the last search.
        strExportHead = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["BranchCriteria"], "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter pWriter = System.IO.File.AppendText(strPath);
        pWriter.WriteLine(strExportHead);
        pWriter.Close();

        // Session["IsExcel"] must hold a value whose string form is "True" or "False"; a missing
        // value throws here.
        bool bExists = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (bExists)
            cmGen.SaveAsExcel(strPath);

        string strWin = "<script language=JavaScript>window.open('" + saveUploadedPath + "','BranchMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key is registered once per request, so the open-window script is emitted only one
        // time.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWin);
        }
    }

    /// <summary>
    /// Builds the query from the two filters: a value containing % is used as typed, other
    /// non-empty values are wrapped as %value%, and an empty filter adds no condition.
    /// </summary>
    public DataSet Search1(string connectionString, String Name, String Alias, String strAreaId)
    {
        DataSet ds = new DataSet();
        List<string> parameters = new List<string>();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            String str = "select distinct Id,Name,Alias from subgroupmaster where GroupId='BRANCH'";
            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";
            // Example: Name "ab%" with Alias "" gives Name like 'ab%'; Name "ab" with Alias ""
            // gives '%ab%'; both empty returns every branch row.
            if (Name.Contains("%") & Alias == "")
            {
                str = str + "and ( subgroupmaster.Name like ?)";
                parameters.Add(Name);
            }

            if ((Name.Contains("%") == false) & (Alias == "") & (Name != ""))
            {
                str = str + "and ( subgroupmaster.Name like ?)";
                parameters.Add("%" + Name + "%");
            }

            if ((Name == "") & (Alias.Contains("%")))
            {
                str = str + " and ( Alias like ?)";
                parameters.Add(Alias);
            }

            if ((Alias.Contains("%") == false) & (Name == "") & (Alias != ""))
            {
                str = str + " and ( Alias like ?)";
                parameters.Add("%" + Alias + "%");
            }

            // When both filters are set they are kept as typed only if both contain %; otherwise
            // both are wrapped, so Name "ab%" with Alias "x" becomes '%ab%%' and '%x%'.
            if ((Name != "") & (Alias != ""))
            {
                if (Name.Contains("%") & Alias.Contains("%"))
                {
                    str = str + "and ( subgroupmaster.Name like ?)";
                    parameters.Add(Name);
                    str = str + " and ( Alias like ?)";
                    parameters.Add(Alias);
                }
                else
                {
                    str = str + "and ( subgroupmaster.Name like ?";
                    parameters.Add("%" + Name + "%");
                    str = str + " and Alias like ?)";
                    parameters.Add("%" + Alias + "%");
                }
            }
            HttpContext.Current.Session["ErrorPosition"] = "After If Function";
            str = str + " ORDER BY subgroupmaster.Name";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            da = new OdbcDataAdapter(str, conn);
            // ODBC parameters are positional, so they are added in the same order the ? markers
            // were appended above.
            foreach (string parameter in parameters)
                da.SelectCommand.Parameters.AddWithValue("?", parameter);
            // A timeout of 0 lets the query run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, "subgroupmaster");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
        }
        catch (OdbcException Ex)
        {
            // After an ODBC error the DataSet is returned without the subgroupmaster table.
            exp.WriteToLog("Branch Class, Search Function", Ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFileName = "BranchMaster.txt";
        string FileHeading = "Branch Master";
        string Ftype = "text";
        Export export = new Export();
        Response.Clear();
        // The export is sent as a file attachment instead of a page, so the browser offers it as a
        // download.
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + Ftype;
        string strExportHead = "";
        strExportHead = export.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], FileHeading, "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(strExportHead);
        // Ending the response stops the page here, so no page markup follows the exported text.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";

        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            // Re-runs the search with the current filters, then keeps the user near the page they
            // were on, using the paging values saved by the last search or pager click.
            DataSet ds = branch.Search(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
            grdBranch.DataSource = ds;

            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
            int iLength = Convert.ToInt32(Session["SessiondsSELECT"]);
            int iBranchCurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
            int iOriginalPageSize = Convert.ToInt32(Session["RowCount"]);
            int iPageCount = Convert.ToInt32(Session["BranchPgCount"]);
            int iPageLastIndex = iPageCount - 1;
            int iRem;
            if (iOriginalPageSize == 0)
                iRem = 0;
            else
                iRem = iLength % iOriginalPageSize;
            int iPageSize = Convert.ToInt32(Session["Pages"]);

            // When all rows fit on one page, the first page is the only valid index.
            if (iLength < iOriginalPageSize)
            {
                grdBranch.CurrentPageIndex = 0;
                grdBranch.DataBind();
            }
            else
                if (iBranchCurrentPageIndex < iPageLastIndex)
                {
                    grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                    grdBranch.DataBind();
                }
                else
                    if (iRem == 0)
                    {
                        int iPreviousIndex = iBranchCurrentPageIndex - 1;
                        if (iPreviousIndex < 0)
                        {
                            grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                            grdBranch.DataBind();
                        }
                        else
                            if (iLength == iPageSize)
                            {
                                grdBranch.CurrentPageIndex = iBranchCurrentPageIndex;
                                grdBranch.DataBind();
                                Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
                            }
                            else
                            {
                                grdBranch.CurrentPageIndex = iBranchCurrentPageIndex - 1;
                                grdBranch.DataBind();
                                Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
                            }
                    }
                    else
                    {
                        grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                        grdBranch.DataBind();
                    }
            if (grdBranch.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // The search runs a second time here, and its result is also kept under the key that
            // paging and exports read.
            Session["dsBranch"] = branch.Search(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
            Session["ds"] = Session["dsBranch"];
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("Branch btnSelectedRecord_Click Function", Ex.ToString());
        }
    }

    private void grdBranch_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }   


  

    protected void btnSearch_Click1(object sender, EventArgs e)
    {

    }
}
