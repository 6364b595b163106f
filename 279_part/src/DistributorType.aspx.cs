/*
 * A search page for distributor-type records. Page_Load first checks the user's control rights for
 * this page's URL in the database. If the page is registered but not granted to the user, it
 * redirects to the menu and sets a flag that every handler checks. It then reads a per-user role
 * XML file, puts its text values into a list box, and enables each export button whose entry
 * appears there. Search, paging and the selected-record button all run the same brands query from
 * the two text boxes, bind its "subgroupmaster" table to the grid, and keep the DataSet in
 * Session["ds"] for the Excel and text exports.
 */
using System;
using System.IO;
using System.Data.Odbc;
using System.Data;
using System.Xml;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class DistributorType : System.Web.UI.Page
{

    /// <summary>
    /// Picks the login page used when the access check throws. A missing setting gives
    /// Convert.ToBoolean a null string, which yields false.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    Brands brands = new Brands();
    Export exp = new Export();
    #region OtherVariables

    GenClass objGen = new GenClass();

    #endregion OtherVariables

    #region "PageVariables"
    private string connectionString;
    /// <summary>
    /// Oldds and PageCount only hold values while the navigator handlers compute Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;

    private string strLoginId;

    #endregion

    #region EVENTHANDLER

    private OdbcConnection conUrl;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;

    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    
    #region PAGE_LOAD

    /// <summary>
    /// Set only in Page_Load's denied branch. Load runs before postback events, so each handler can
    /// return early on it.
    /// </summary>
    private bool isAccessDenied;
    private void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string strUrl;
            strUrl = HttpContext.Current.Request.FilePath;
            if (conUrl.State == System.Data.ConnectionState.Closed)
            {
                conUrl.Open();
            }
            string qur;
            // A row comes back only when this user has a rights entry for the control whose Url
            // matches this page. The second command checks only whether the page is registered at
            // all. So an unregistered page is open to every user, while a registered page without
            // a grant is denied.
            qur = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
            " where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(qur, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // Every slash is removed, so "/DistributorType.aspx" becomes "DistributorType.aspx"
            // and "/app/DistributorType.aspx" becomes "appDistributorType.aspx". The Url column
            // must hold that form.
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
            if (cm.ExecuteScalar() == null)
            {
                if (cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false and calling CompleteRequest skips the rest of the pipeline
                    // without a ThreadAbortException. The remaining Page_Load code would still run
                    // for this request, so isAccessDenied is set and Page_Load returns here; every
                    // handler then returns at once.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
            }
            conUrl.Close();
            exp.WriteToLog("DistributorType.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any exception from opening the connection or running the two queries sends the user
            // to the login page that matches IsOktaLogin.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("DistributorType.aspx.cs :Page Load ", ex.ToString());
        }
        #region "Role Restriction"
        // The role restriction below runs on every request, postbacks included, so the export
        // buttons are enabled again each time.
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // Session["RowCount"] is the page size. For example, 10 gives pages of ten rows, while
            // zero or a missing value turns paging off and shows every row.
            int count = Convert.ToInt32(Session["RowCount"]);
            if (count > 0)
            {
                dgDistributorType.AllowPaging = true;
                dgDistributorType.PageSize = count;
            }
            else
            {
                dgDistributorType.AllowPaging = false;
            }
        }
        // The file name comes from the login id, so login "abc" reads treeimgs\abcRoleAccess.XML.
        // This step is outside the try block, so a missing file throws from here. Both resolvers
        // are null so that DTDs and external entities are not fetched.
        XmlTextReader reader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.Load(reader);
        reader.Close();

        XmlNode xnod = document.DocumentElement;
        AddWithChildren(xnod, 1);

        // Entries must match exactly, for example "DistributorType - ExportToExcel". A button with
        // no entry keeps the enabled state set in the markup. A duplicate entry only enables the
        // same button again.
        foreach (ListItem items in lbNodes.Items)
        {

            switch (items.ToString())
            {
                case "DistributorType - ExportToExcel":
                    this.Export.Enabled = true;
                    break;

                case "DistributorType - ExportToText":
                    Text.Enabled = true;
                    break;

                default:
                    break;
            }
        }


        #endregion "Role Restriction"
    }

    /// <summary>
    /// Walks the node tree depth first in document order. Each node with a non-null Value, such as
    /// a text node, is added to lbNodes. Elements have a null Value, so only their children's text
    /// ends up in the list.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        string temp = new String(' ', 2 * intLevel);

        if (xnod.Value != null)
        {

            string strVal;
            strVal = xnod.Value;
            this.lbNodes.Items.Add(strVal);

        }

        if (xnod.NodeType == XmlNodeType.Element)
        {

            XmlNamedNodeMap xnodAttributes = xnod.Attributes;
            foreach (XmlNode attribute in xnodAttributes)
            {

            }

            if (xnod.HasChildNodes)
            {
                XmlNode xnodChild;

                for (xnodChild = xnod.FirstChild; xnodChild != null; xnodChild = xnodChild.NextSibling)
                {
                    AddWithChildren(xnodChild, intLevel + 1);
                }
            }
        }

    }

    #endregion PAGE_LOAD

    #region WEBFORM

    /// <summary>
    /// The handlers, Load included, are attached before base.OnInit, so they are in place before
    /// the page raises its events.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    #region Initialize Componenet

    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgDistributorType.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributorGroup_ItemCommand);
        this.dgDistributorType.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgDISTRIBUTORGROUP_PageIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    #endregion

    /// <summary>
    /// For the "Add" command, writes a script straight into the response. The script opens
    /// AddNew.aspx in a small popup, with the row's command argument as the ID and DISTRIBUTORTYPE
    /// as the group.
    /// </summary>
    private void dgDistributorGroup_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        if (e.CommandName == "Add")
        {
            string loc;
            loc = "AddNew.aspx?Group=DISTRIBUTORTYPE&ID=" + e.CommandArgument;
            string popupScript = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" +
            loc + "';mywin.focus();</script>";
            Response.Write(popupScript);
        }
    }

    #region navigatorsetting
    /// <summary>
    /// Shows or hides the three navigators and both export buttons together. They are hidden on
    /// first load, after reset, and whenever a bind produces no rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
        this.Export.Visible = Value;
        this.Text.Visible = Value;
    }
    #endregion

    #region btSearch_Click
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Returns to the first page and saves index 0, so the selected-record button starts from
        // page 0 after a new search.
        this.dgDistributorType.CurrentPageIndex = 0;
        Session["DistTypePgIndex"] = 0;
        Search();
        this.btnSelectedRecord.Visible = true;
    }


    /// <summary>
    /// The caller must set CurrentPageIndex before calling, because DataBind uses it to pick the
    /// rows to show. Session["ds"] is replaced with the full result, not just the visible page.
    /// </summary>
    public void Search()
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        string distributorType = txtDistributorType.Text;
        string alias = txtAlias.Text;
        string group = "DISTRIBUTORTYPE";
        DataSet ds = brands.Search(connectionString, distributorType, alias, group);

        this.dgDistributorType.DataSource = ds.Tables["subgroupmaster"];
        this.dgDistributorType.DataBind();
        if (this.dgDistributorType.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }


        Session["ds"] = ds;

    }
    #endregion

    #region  dgDISTRIBUTORGROUP_PageIndexChanged
    private void dgDISTRIBUTORGROUP_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Unlike the navigator handlers, this changes the page but leaves the DistTypePg* and
        // Pages session keys as they were.
        this.dgDistributorType.CurrentPageIndex = e.NewPageIndex;
        Search();
    }
    #endregion

    #region btReset_Click
    private void btReset_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        txtAlias.Text = "";
        txtDistributorType.Text = "";
        this.dgDistributorType.DataSource = null;
        this.dgDistributorType.DataBind();
        navigatorsetting(false);
        this.btnSelectedRecord.Visible = false;
    }
    #endregion

    #region DataGridNavigator1_Command
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // CommandArgument must be a boxed int, or the unboxing cast throws. After binding, the
        // handler saves the page index, the page count and the number of rows on the shown page.
        // Session["Pages"] is the page count times that row count. For example, 4 pages with 10
        // rows shown gives 40, while the last page holding 1 row gives 4.
        this.dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["DistTypePgIndex"] = this.dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    #endregion

    #region DataGridNavigator2_Command
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Same steps as DataGridNavigator1_Command, for the second navigator.
        this.dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["DistTypePgIndex"] = this.dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    #endregion

    #region DataGridNavigator3_Command
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Same steps as DataGridNavigator1_Command, for the third navigator.
        this.dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["DistTypePgIndex"] = this.dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion

    #endregion

    #region  EXPORT

    #region Export_Click
    private void Export_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

        string strData = "";
        string strFileName = string.Empty;
        string strPath = string.Empty;
        string strvalue = string.Empty;
        // The name joins the session user name with a timestamp in the "yyyyMMMddhhmmss" format,
        // which uses a 12-hour clock. Two exports in the same second by the same user get the same
        // name, so any existing file is deleted first.
        strFileName = Session["UserName"] + "_DistributorGroupMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strPath = Server.MapPath(strFileName);
        if (File.Exists(strPath))
        {
            File.Delete(strPath);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // Exports whatever DataSet the last search, page change or selected-record action stored
        // in Session["ds"]. The heading comes from this page's file name.
        strData = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);
        // The file was deleted just above, so appending leaves it holding only this export.
        StreamWriter sw = File.AppendText(strPath);
        sw.WriteLine(strData);
        sw.Close();

        // Throws if Session["IsExcel"] is missing, because ToString is called on the value before
        // it is converted.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if(IsExcel){
            objGen.SaveAsExcel(strPath);
        }

        // Opens the saved file by its relative name in a new window. The script is registered
        // under the key "clientScript" at most once per response.
        strvalue = "<script language=JavaScript>window.open('" + strFileName + "','DistributorGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strvalue);
        }
    }
    #endregion

    #region Text_Click
    private void Text_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Clears the response and sends the text export of Session["ds"] as a download named
        // DISTRIBUTORTYPE.txt. Response.End then stops page processing.
        string strFileName = "DISTRIBUTORTYPE.txt";
        string Reportname = "Distributor Type";
        string strFileType = "text";
        Export export = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strFileType;
        string strData1 = "";
        strData1 = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], Reportname, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strData1);
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion
    #endregion
    /// <summary>
    /// Runs the search again, then chooses which page to show from the saved paging state. Take
    /// RowCount 10 and a saved last page index 3 of 4, holding 1 row, so Pages is 4. If 30 rows
    /// remain, index 3 is not below 3 and 30 % 10 is 0. Because 30 is not 4, the grid steps back to
    /// index 2, since the last page emptied. With fewer than 10 rows it shows page 0. An earlier
    /// page, or a remainder other than 0, keeps the saved index.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        string distributorType = txtDistributorType.Text;
        string alias = txtAlias.Text;
        string group = "DISTRIBUTORTYPE";

        DataSet ds = brands.Search(connectionString, distributorType, alias, group);
        this.dgDistributorType.DataSource = ds.Tables["subgroupmaster"];

        // The count is stored and read back at once. It is the total number of rows, not the rows
        // on one page.
        Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
        int dsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int PgIndex = Convert.ToInt32(Session["DistTypePgIndex"]);
        int Rcnt = Convert.ToInt32(Session["RowCount"]);
        int Pgcnt = Convert.ToInt32(Session["DistTypePgCount"]);
        int Pgcnt1 = Pgcnt - 1;
        int Val;
        // A zero page size skips the modulo so it cannot divide by zero.
        if (Rcnt == 0)
        {
            Val = 0;
        }
        else
        {
            Val = dsSELECT % Rcnt;
        }

        int pagProd = Convert.ToInt32(Session["Pages"]);



        if (dsSELECT < Rcnt)
        {
            this.dgDistributorType.CurrentPageIndex = 0;
            dgDistributorType.DataBind();
        }
        else if (PgIndex < Pgcnt1)
        {
            this.dgDistributorType.CurrentPageIndex = Convert.ToInt32(Session["DistTypePgIndex"]);
            dgDistributorType.DataBind();
        }
        else if (Val == 0)
        {
            int PgIndex1 = PgIndex - 1;
            // When the saved index is already 0 there is no earlier page, so index 0 stays.
            if (PgIndex1 < 0)
            {
                dgDistributorType.CurrentPageIndex = Convert.ToInt32(Session["DistTypePgIndex"]);
                dgDistributorType.DataBind();
            }
            else
            {
                // Equal only when the total matches the saved page count times the rows that were
                // on the shown page. For example, 3 full pages of 10 give 30, so the saved page
                // stays.
                if (dsSELECT == pagProd)
                {
                    this.dgDistributorType.CurrentPageIndex = PgIndex;
                    dgDistributorType.DataBind();

                    Session["DistTypePgIndex"] = this.dgDistributorType.CurrentPageIndex;
                }
                else
                {
                    this.dgDistributorType.CurrentPageIndex = PgIndex - 1;
                    dgDistributorType.DataBind();

                    Session["DistTypePgIndex"] = this.dgDistributorType.CurrentPageIndex;
                }
            }
        }
        else
        {
            this.dgDistributorType.CurrentPageIndex = Convert.ToInt32(Session["DistTypePgIndex"]);
            dgDistributorType.DataBind();
        }

        if (this.dgDistributorType.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // Keeps the fresh result for the Excel and text exports.
        Session["ds"] = ds;
    }



    #endregion WEB_FORM

    /// <summary>
    /// Has an empty body, so raising it changes nothing.
    /// </summary>
    protected void btSearch_Click1(object sender, EventArgs e)
    {

    }
}
