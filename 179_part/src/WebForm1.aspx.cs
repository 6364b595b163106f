/*
 * Searches the asset vendor table by name and alias prefix over ODBC, shows the matches in a paged
 * grid, and exports the current result to a spreadsheet or text file. Page size comes from
 * Session["VendorRowCount"]. Search and the three navigators keep page state in session keys
 * (VendorPgIndex, VendorPgCount, VendorPages). btnSelectedRecord_Click reruns the query and uses
 * that saved state to choose a page that still exists after the row count changes. The last result
 * set is kept in Session["VendorDS"] for the exports.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;
using prjGridNavigator;
using System.Xml;

public partial class AssetVendorMaster : System.Web.UI.Page
{
    string strConnectionString;
    Export export = new Export();
    int intOldNumber, intPageCount;
    DataSet dSet;
    string strRecordId = String.Empty;
    string strLoginId;
    GenClass genClass = new GenClass();

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself on click and then posts back through the postback reference,
        // which blocks a second submit while the first is running.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btnSelectedRecord, "").ToString());
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btSearch, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btReset, "").ToString());

        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            NavigatorSetting(false);
            // A value of zero or less, or a missing session value, turns paging off and shows
            // every row.
            int PageCount = System.Convert.ToInt32(Session["VendorRowCount"]);
            if (PageCount > 0)
            {
                this.dgVendor.AllowPaging = true;
                this.dgVendor.PageSize = PageCount;
            }
            else
                this.dgVendor.AllowPaging = false;
        }
    }

    public void NavigatorSetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    /// <summary>
    /// Adds the value of this node and of every descendant to lbNodes in document order; only
    /// element nodes are walked into.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        System.Text.StringBuilder MyIndent = new System.Text.StringBuilder(new string(' ', 2 * intLevel));
        if (xnod.Value != null)
            lbNodes.Items.Add(xnod.Value.ToString());
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlAttributeCollection MyAttributes = xnod.Attributes;
            if (xnod.HasChildNodes)
                for (System.Xml.XmlNode MyNode = xnod.FirstChild; MyNode != null; MyNode = MyNode.NextSibling)
                    AddWithChildren(MyNode, intLevel + 1);
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs before base.OnInit, so the handlers are attached before the
        // Load event fires.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click += new EventHandler(this.btSearch_Click);
        this.btReset.Click += new EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new EventHandler(this.btnSelectedRecord_Click);
        this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // A new search starts at the first page, because the old index may not exist in the new
        // result.
        dgVendor.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }

    public void Search()
    {
        // The ErrorLocation and ErrorPosition session values mark how far the search got before an
        // error.
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In Search()";
        Session["ErrorPosition"] = "Before the function dgVendor.DataBind()";
        Session.Remove("VendorCriteria");
        // SearchData logs and swallows its own exceptions, so this catch only sees ODBC errors
        // raised while binding.
        try
        {
            strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet dSet;

            string strName = txtVendorName.Text;
            string strAlias = txtVendorAlias.Text;

            dSet = SearchData(strConnectionString, strName, strAlias);
            dgVendor.DataSource = dSet.Tables["AssetVendorMaster"];
            dgVendor.DataBind();

            genClass.GetFilterString(strName, strAlias, "VendorCriteria");
            Session["ErrorPosition"] = "After the function dgVendor.DataBind()";
            if (dgVendor.Items.Count == 0)
                NavigatorSetting(false);
            else
                NavigatorSetting(true);
            Session["VendorDS"] = dSet;

        }
        catch (OdbcException exc)
        {
            export.WriteToLog("Brand Search Function", exc.ToString());
        }
    }

    private DataSet SearchData(string strConnectionString, string Name, string Alias)
    {
        DataSet dsVender = new DataSet();
        OdbcConnection connObj = null;
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            // The always-true ID condition lets each optional filter be appended with a leading
            // And.
            string strQuery = "SELECT ID,VENDORNAME,VENDORALIAS FROM ASSETVENDORMASTER WHERE ID IS NOT NULL ";
            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";
            if (!string.IsNullOrEmpty(Name))
            {
                strQuery = strQuery + "And VENDORNAME like ? ";
            }
            if (!string.IsNullOrEmpty(Alias))
            {
                strQuery = strQuery + "And VENDORALIAS like ? ";
            }
            HttpContext.Current.Session["ErrorPosition"] = "After If Function";
            // The leading space keeps ORDER BY apart from the last clause.
            strQuery += " ORDER BY VENDORNAME";

            //Open the connection; the connection string is stored in web.config file.
            connObj = new OdbcConnection(strConnectionString);
            connObj.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            OdbcDataAdapter objDataAdapter = new OdbcDataAdapter(strQuery, connObj);
            // A timeout of zero lets the query wait without limit.
            objDataAdapter.SelectCommand.CommandTimeout = 0;
            // ODBC matches ? placeholders by position, not by name, so parameters are added in the
            // same order as their clauses; a name of "ab" becomes "ab%" and matches names starting
            // with ab.
            if (!string.IsNullOrEmpty(Name))
                objDataAdapter.SelectCommand.Parameters.AddWithValue("@VendorName", Name + "%");
            if (!string.IsNullOrEmpty(Alias))
                objDataAdapter.SelectCommand.Parameters.AddWithValue("@VendorAlias", Alias + "%");
            objDataAdapter.Fill(dsVender, "AssetVendorMaster");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";

        }
        catch (System.Exception exp)
        {
            export.WriteToLog("Brands Class, Search Function", exp.ToString());
        }
        finally
        {
            // The adapter was given an already open connection, which Fill leaves open, so it is
            // closed here on success and on error.
            if (connObj != null && connObj.State == System.Data.ConnectionState.Open)
            {
                connObj.Close();
            }
        }
        // After a failure this is whatever was filled before the error, possibly an empty data
        // set.
        return dsVender;
    }

    private void dgVendor_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            // The clicked row's command argument is passed to the popup page as its ID.
            string strOpen = "AssetVendorInfo.aspx?ID=" + e.CommandArgument;

            string strScript = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + strOpen + "';mywin.focus();</script>";

            Response.Write(strScript);
        }
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtVendorAlias.Text = "";
        txtVendorName.Text = "";
        dgVendor.DataSource = null;
        dgVendor.DataBind();
        NavigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    // FOR PAGINATION
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int, or the cast throws.
        this.dgVendor.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["VendorPgIndex"] = this.dgVendor.CurrentPageIndex;
        Session["VendorPgCount"] = this.dgVendor.PageCount;
        // Rows on the page just shown; VendorPages below multiplies it by the page count.
        Session["VendorOldDataSet"] = this.dgVendor.Items.Count;
        intPageCount = System.Convert.ToInt32(Session["VendorPgCount"]);
        intOldNumber = System.Convert.ToInt32(Session["VendorOldDataSet"]);
        // An estimate of the total rows that btnSelectedRecord_Click compares with the new count:
        // 3 pages with 4 rows on the page shown gives 12.
        Session["VendorPages"] = intPageCount * intOldNumber;
    }

    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        this.dgVendor.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["VendorPgIndex"] = this.dgVendor.CurrentPageIndex;
        Session["VendorPgCount"] = this.dgVendor.PageCount;
        Session["VendorOldDataSet"] = this.dgVendor.Items.Count;
        intPageCount = System.Convert.ToInt32(Session["VendorPgCount"]);
        intOldNumber = System.Convert.ToInt32(Session["VendorOldDataSet"]);
        Session["VendorPages"] = intPageCount * intOldNumber;
    }

    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        this.dgVendor.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["VendorPgIndex"] = this.dgVendor.CurrentPageIndex;
        Session["VendorPgCount"] = this.dgVendor.PageCount;
        Session["VendorOldDataSet"] = this.dgVendor.Items.Count;
        intPageCount = System.Convert.ToInt32(Session["VendorPgCount"]);
        intOldNumber = System.Convert.ToInt32(Session["VendorOldDataSet"]);
        Session["VendorPages"] = intPageCount * intOldNumber;
    }

    private void Export_Click(System.Object sender, System.EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AssetVendorMaster.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";
        string strMessage = "";
        String strCap = String.Empty, strSpacer = String.Empty;
        string strFile = String.Empty;
        strCap = (string)Session["UserName"] + "_AssetVendorMaster_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")));
        strFile = Server.MapPath(strCap + ".xls");
        if (System.IO.File.Exists(strFile))
            System.IO.File.Delete(strFile);
        System.IO.StringWriter writer = new System.IO.StringWriter();
        HtmlTextWriter wrt = new HtmlTextWriter(writer);
        // The criteria text and rows come from the last Search, through the VendorCriteria and
        // VendorDS session keys.
        strMessage = export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], genClass.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["VendorCriteria"], "", "", (DataSet)Session["VendorDS"], true, true);

        System.IO.StreamWriter oWrite = System.IO.File.AppendText(strFile);
        oWrite.WriteLine(strMessage);
        oWrite.Close();
        Boolean isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
            genClass.SaveAsExcel(strFile);
        string strNewPage = "<script language=JavaScript>window.open('" + strCap + ".xls" + "','AssetVendorMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strNewPage);
    }

    private void Text_Click(System.Object sender, System.EventArgs e)
    {
        string strFile = "AssetVendorMaster.txt";
        String strCaption = "AssetVendorMaster";
        String strTotal = "text";
        Export objExprt = new Export();

        Response.Clear();
        // The attachment header makes the browser save the text as a file instead of showing it.
        Response.AddHeader("content-disposition", "attachment;filename=" + strFile);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strTotal;

        string strMessage = "";
        strMessage = objExprt.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strCaption, "", "", "", (DataSet)Session["VendorDS"], true, true);
        Response.Write(strMessage);
        // Ending the response stops the rest of the page from being rendered into the downloaded
        // file.
        Response.End();
    }

    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";

        try
        {
            strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string Name = txtVendorName.Text;
            string Alias = txtVendorAlias.Text;
            dSet = SearchData(strConnectionString, Name, Alias);
            dgVendor.DataSource = dSet.Tables["AssetVendorMaster"];
            // The fresh row count is kept in session and read back just below.
            Session["VendorSessiondsSELECT"] = dSet.Tables[0].Rows.Count;
        }
        catch (OdbcException exc)
        {
            export.WriteToLog("btnSelectedRecord_Click() Function", exc.ToString());
        }
        // A failed query leaves the last stored row count in session, so the page choice still
        // uses a count.
        int RowCntSelect = Convert.ToInt32(Session["VendorSessiondsSELECT"]);
        int PgCnt = Convert.ToInt32(Session["VendorPgIndex"]);
        int PageSize = Convert.ToInt32(Session["VendorRowCount"]);
        int PgCnt2 = Convert.ToInt32(Session["VendorPgCount"]);
        // PgCnt1 is the index of the last page before the refresh.
        int PgCnt1 = (PgCnt2 - 1);
        int divCnt;
        // divCnt is zero when the row count is an exact multiple of the page size, or when there
        // is no page size.
        if (PageSize == 0) divCnt = 0;
        else divCnt = RowCntSelect % PageSize;
        int OldRowCnt = Convert.ToInt32(Session["VendorPages"]);

        // Fewer rows than fit on one page, so only page 0 can exist.
        if (RowCntSelect < PageSize)
        {
            dgVendor.CurrentPageIndex = 0;
            dgVendor.DataBind();
        }
        else if (PgCnt < PgCnt1)
        {
            dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
            dgVendor.DataBind();
        }
        else if (divCnt == 0)
        {
            int p = PgCnt - 1;
            if (p < 0)
            {
                dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
                dgVendor.DataBind();
            }
            else
            {
                // With 10 rows per page and a 3-page result, index 2 and one row on it give
                // VendorPages = 3; if 20 rows now remain, the counts differ and the grid steps
                // back to index 1, the new last page.
                if (RowCntSelect == OldRowCnt)
                {
                    dgVendor.CurrentPageIndex = (PgCnt);
                    dgVendor.DataBind();
                    Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
                }
                else
                {
                    dgVendor.CurrentPageIndex = (PgCnt - 1);
                    dgVendor.DataBind();
                    Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
                }
            }
        }
        else
        {
            dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
            dgVendor.DataBind();
        }
        if (dgVendor.Items.Count == 0)
            NavigatorSetting(false);
        else
            NavigatorSetting(true);
        // The refreshed rows replace the cached set that the exports read.
        Session["VendorDS"] = dSet;

    }
}
