/*
 * Lets a signed-in user whose usermaster type is "0" search the UOMKey table by substring, page
 * through the matches in a grid, and export the last result to a spreadsheet file or a text
 * download. Page_Load checks access and reads a per-user role XML file to decide which export
 * buttons are enabled. Search runs the query and stores the DataSet in Session["ds"], which both
 * export handlers read. The navigator handlers save page index, page count and item count in
 * session, and btnSelectedRecord_Click reruns the query and uses those values to choose the page
 * to show.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.Odbc;
using System.IO;

using System.Xml;

public partial class UOMKeyMaster : System.Web.UI.Page
{
    #region "Page Member Variable(s)"

    #region GenClass
    GenClass objGen = new GenClass();
    #endregion

    #region Brands
    Brands brands = new Brands();
    #endregion

    #region "Export"
    Export exp = new Export();
    #endregion

    #endregion


    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each button is disabled on click and then posts back through its generated postback
        // reference, so one click sends one request even though the button is now disabled.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        // With no UserId in session the search table is hidden and only the access message is
        // shown.
        if (Session["UserId"] != null)
        {
            if (!IsPostBack)
            {
                strLoginId = (string)(Session["UserId"]);
                string strRestricttoUsers;
                // Quotes in the id are doubled before it goes into the SQL text; any scalar other
                // than "0" denies access.
                strRestricttoUsers = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select type from usermaster where id = '" + ((string)(Session["UserId"])).Replace("'", "''") + "'");
                if (strRestricttoUsers != "0")
                {
                    tblUomKey.Visible = false;
                    lblErrorMsg.Font.Size = 12;
                    lblErrorMsg.Text = "You Do not have access to this page.";
                }
                else
                {
                    navigatorsetting(false);
                    // A missing RowCount converts to 0, which turns paging off, so the whole
                    // result shows on one page.
                    int RowCount = Convert.ToInt32(Session["RowCount"]);
                    if (RowCount > 0)
                    {
                        dgUOM.AllowPaging = true;
                        dgUOM.PageSize = RowCount;
                    }
                    else
                    {
                        dgUOM.AllowPaging = false;
                    }
                }
            }
            // Runs on every request, postbacks included, not only the first load.
            strLoginId = (string)(Session["UserId"]);
            // The role file name is the login id followed by RoleAccess.XML under treeimgs; if the
            // file is missing, Load throws.
            string path = HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML");
            XmlTextReader reader = new XmlTextReader(path);
            reader.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument PDoc = new XmlDocument();
            PDoc.Load(reader);
            reader.Close();

            XmlNode Pnode = PDoc.DocumentElement;
            // Flattens every node value in the role file into lbNodes, and the switch below
            // enables a button only on an exact text match.
            AddWithChildren(Pnode, 1);
            foreach (ListItem Item in lbNodes.Items)
            {
                switch (Item.ToString())
                {
                    case "UOMKEY - ExportToExcel":
                        {
                            this.Export.Enabled = true;
                            break;
                        }
                    case "UOMKEY - ExportToText":
                        {
                            Text.Enabled = true;
                            break;
                        }
                }
            }
        }
        else
        {
            tblUomKey.Visible = false;
            lblErrorMsg.Font.Size = 12;
            lblErrorMsg.Text = "You Do not have access to this page.";
        }
    }

    /// <summary>
    /// Walks the tree depth first and adds the Value of every node that has one, such as text
    /// nodes; elements have a null Value, so their names are never added. Only element nodes are
    /// descended into.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strType = xnod.Value;

        if (strType != null)
        {
            lbNodes.Items.Add(strType);
        }

        //DEBUG: Make sure it is an element node
        if (xnod.NodeType == XmlNodeType.Element)
        {
            //Recurse if the node has children
            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }

    #region "Web Form Designer generated code"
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
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Page instances are rebuilt on each request, so these fields hold values only within one
    /// request; anything that must survive a postback goes through Session.
    /// </summary>
    private string connectionString;
    private int Oldds;
    private int PageCount;
    private DataSet ds;
    private string strLoginId;
    /// <summary>
    /// Shows or hides all three navigators and both export buttons together, so export is offered
    /// only when the grid has rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        Text.Visible = Value;
    }




    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // Starting at page 0 keeps a new filter from asking for a page beyond the end of a shorter
        // result.
        dgUOM.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }

    public void Search()
    {
        // After any search, BrandCriteria is absent, so the Excel export receives null criteria.
        Session.Remove("BrandCriteria");
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet ds;
            string strSql = "Select * from UOMKey ";
            if (txtUOMName.Text != "")
            {
                // Matches the text anywhere in UOMKey; single quotes are doubled to keep the SQL
                // literal closed.
                strSql = strSql + " Where UOMKey like '%" + txtUOMName.Text.Replace("'", "''") + "%'";
            }
            ds = objGen.FillCombo(connectionString, "", strSql);
            dgUOM.DataSource = ds.Tables[0];
            dgUOM.DataBind();
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
            // Counts only the rows bound on the current page.
            if (dgUOM.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }

            // The stored DataSet is what both exports write, so they reflect the last search, not
            // what is typed now.
            Session["ds"] = ds;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("Brand Search Function", Ex.ToString());
        }
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtUOMName.Text = "";
        dgUOM.DataSource = null;
        dgUOM.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The command argument must be a boxed int, or the cast throws.
        dgUOM.CurrentPageIndex =
        (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is page count times rows on the current page, e.g. 3 pages with 10 rows shown
        // gives 30, but on a last page with 4 rows gives 12.
        Session["Pages"] = (PageCount) * (Oldds);
    }

    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUOM.CurrentPageIndex =
        (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount) * (Oldds);
    }

    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUOM.CurrentPageIndex =
        (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount) * (Oldds);
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in UOMMaster.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel UOMMaster.aspx";
        string sStyleContents = "";
        string strSaveFileName;
        string strDest;
        string strJavaScript;
        // The name joins UserName and a timestamp with a 12-hour clock, and any existing file of
        // that name is deleted first.
        strSaveFileName = Session["UserName"] + "_UOMKeyMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strDest = Server.MapPath(strSaveFileName);
        if (System.IO.File.Exists(strDest))
        {
            System.IO.File.Delete(strDest);
        }

        sStyleContents = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)(Session["BrandCriteria"]), "", "", (DataSet)(Session["ds"]), true, true);
        // AppendText starts an empty file here because any earlier file was just deleted.
        System.IO.StreamWriter sw = System.IO.File.AppendText(strDest);

        sw.WriteLine(sStyleContents);
        sw.Close();
        // A missing IsExcel makes ToString throw, and the value must read True or False.
        bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnIsExcel == true)
        {
            objGen.SaveAsExcel(strDest);
        }
        // Opens the saved file in a popup; the script is registered once under its key per
        // response.
        strJavaScript = "<script language=JavaScript>window.open('" + strSaveFileName + "','UOMMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {

            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strJavaScript);
        }
    }
    private void Text_Click(object sender, System.EventArgs e)
    {
        string Filename = "UOMMaster.txt";
        string Grid_Title = "UOMMaster";
        string FileType = "text";

        Export objExport = new Export();
        // Clearing the response sends only the text export, and Response.End stops the rest of the
        // page from rendering.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + Filename);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + FileType;
        string Tab = "";
        Tab = objExport.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], Grid_Title, "", "", "", (DataSet)(Session["ds"]), true, true);
        Response.Write(Tab);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Reruns the current filter and picks a page from the session values saved by the navigators,
    /// so the grid stays near the page the user was on.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string strSql = "Select * from UOMKey ";
            if (txtUOMName.Text != "")
            {
                strSql = strSql + " Where UOMKey like '%" + txtUOMName.Text.Replace("'", "''") + "%'";
            }
            ds = objGen.FillCombo(connectionString, "", strSql);
            dgUOM.DataSource = ds.Tables[0];
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", Ex.ToString());
        }

        int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int BrandPgIndex = Convert.ToInt32(Session["BrandPgIndex"]);
        int RowCount = Convert.ToInt32(Session["RowCount"]);
        int BrandPgCount = Convert.ToInt32(Session["BrandPgCount"]);
        // Index of the last page as seen at the last navigation.
        int result = (BrandPgCount) - (1);
        int result1;
        if (RowCount == 0)
        {
            result1 = 0;
        }
        else
        {
            // Rows left over on a partial last page, e.g. 25 rows at 10 per page gives 5, 20 rows
            // gives 0.
            result1 = SessiondsSELECT % RowCount;
        }
        int Pages = Convert.ToInt32(Session["Pages"]);
        // Fewer rows than one page means there is only page 0.
        if (SessiondsSELECT < RowCount)
        {
            dgUOM.CurrentPageIndex = 0;
            dgUOM.DataBind();
        }
        //Case 2
        else if (BrandPgIndex < result)
        {
            dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgUOM.DataBind();
        }
        else if (result1 == 0)
        {
            int Modresult = (BrandPgIndex) - (1);
            // A saved index of 0 cannot step back.
            if (Modresult < 0)
            {
                dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgUOM.DataBind();
            }
            //Case 3.2
            else if (SessiondsSELECT == Pages)
            {
                dgUOM.CurrentPageIndex = BrandPgIndex;
                dgUOM.DataBind();
                Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
            }
            else
            {
                // Otherwise step back one page, e.g. 3 pages with 1 row shown gives Pages 3; with
                // 20 rows now there are 2 pages, so index 2 becomes 1.
                dgUOM.CurrentPageIndex = (BrandPgIndex) - (1);
                dgUOM.DataBind();
                Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
            }
        }
        //case 4
        else
        {
            // The last page is partly filled, so the saved index is still in range.
            dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgUOM.DataBind();
        }

        if (dgUOM.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // Stores the refreshed result so the exports write it.
        Session["ds"] = ds;

    }

}
