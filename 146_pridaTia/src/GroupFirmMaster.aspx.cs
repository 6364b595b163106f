/*
 * Serves a search page over the GROUPFIRMMASTER table. Page_Load first checks CONTROLMASTER and
 * CONTROLACCESSRIGHTS to see whether the session's login may open this URL. It then reads a
 * per-user role XML file into a hidden list box, whose entries decide which export buttons are
 * enabled. A search fills a DataSet that is bound to a pageable DataGrid and kept in
 * Session["ds"]; the three navigator controls rebind from it on a page change, and the Excel and
 * text exports read it. The navigators also store page index, page count and row figures in
 * session keys that btnSelectedRecord_Click reads back to choose a page, and the isAccessDenied
 * flag from Page_Load makes every click and navigator handler return early.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml;


namespace pridaTia
{
    public class GroupFirmMaster : System.Web.UI.Page
    {
        Export exp = new Export();
        private GenClass objGen = new GenClass();
        /// <summary>
        /// Read for each page instance; it picks which login page the Page_Load catch block
        /// redirects to. Convert.ToBoolean gives false when the appSettings key is absent, because
        /// the string is then null.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.Label lblName;
        protected System.Web.UI.WebControls.TextBox txtName;
        protected System.Web.UI.WebControls.Button btnSearch;
        protected System.Web.UI.WebControls.Button btnReset;
        protected System.Web.UI.WebControls.Button btnSelectedRecord;
        protected System.Web.UI.WebControls.Button Export;
        protected System.Web.UI.WebControls.Button Text;
        protected System.Web.UI.WebControls.DataGrid dgGroupFirmMaster;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        protected Smile.net.DataGridNavigator dgLeftNav;
        protected Smile.net.DataGridNavigator dgCenterNav;
        protected Smile.net.DataGridNavigator dgRightNav;
        protected System.Web.UI.WebControls.ListBox lbNodes;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        private string strConn;
        private int PageCount;
        private int Oldds;
        private string strLoginId;
        /// <summary>
        /// Created and opened in Page_Load for the access check, then opened again by Export_Click
        /// to read the settings table, so Export_Click depends on Page_Load having run first.
        /// </summary>
        private System.Data.Odbc.OdbcConnection conUrl;
        private System.Data.Odbc.OdbcCommand cm;
        private System.Data.Odbc.OdbcCommand cmdUrl;

        protected void ucId_Init(object sender, System.EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Starts false with each new page instance, one per request, so Page_Load must set it
        /// again on every postback; the click handlers run after Load and rely on it.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, System.EventArgs e)
        {

            string strUrl, strusrquery, strurlquery;
            try
            {
                conUrl = new System.Data.Odbc.OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath holds the virtual path with every slash removed below, so
                // "/GroupFirmMaster.aspx" is matched as "GroupFirmMaster.aspx" and
                // "/app/GroupFirmMaster.aspx" as "appGroupFirmMaster.aspx".
                strUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    // Open the Connection
                    conUrl.Open();
                }
                // Returns a row only when this user holds a right on the control whose Url
                // matches; if several CONTROLMASTER rows share the URL, the subquery takes just
                // one of them.
                strusrquery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new System.Data.Odbc.OdbcCommand(strusrquery, conUrl);
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                strurlquery = "select Id from CONTROLMASTER where Url = ?";
                cmdUrl = new System.Data.Odbc.OdbcCommand(strurlquery, conUrl);
                cmdUrl.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // ExecuteScalar returns null when no row comes back. Access is denied only when
                // the user has no right and the URL is registered in CONTROLMASTER, so a page
                // missing from that table is let through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false and calling CompleteRequest ends the request without a
                    // ThreadAbortException; the return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();  
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("GroupFirmMaster.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the access check, such as a failed connection, sends the
                // user to one of two login pages chosen by the configured flag.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("GroupFirmMaster.aspx.cs :Page Load ", ex.ToString());
            }
            // Each button disables itself in the browser and then calls the generated postback
            // script. A disabled submit button does not post its own name, so this explicit
            // reference is what still raises its Click event on the server.
            btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

            strConn = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            strLoginId = (string)Session["LoginId"];
            /* For Setting Page Index */
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            // On first load the navigators and export buttons start hidden. A positive
            // Session["RowCount"] becomes the page size, so 25 gives pages of 25 rows; 0 or a
            // missing value (Convert turns null into 0) turns paging off.
            if (!IsPostBack)
            {
                navigatorSetting(false);
                if (RowCount > 0)
                {
                    dgGroupFirmMaster.AllowPaging = true;
                    dgGroupFirmMaster.PageSize = RowCount;
                }
                else
                {
                    dgGroupFirmMaster.AllowPaging = false;
                }
               
            }

            //To Set Menu as per User Rights
            XmlTextReader xmlReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // The file is treeimgs\<LoginId>RoleAccess.XML under the application root.
            // Whitespace-only nodes are skipped, so they never reach AddWithChildren as empty
            // entries.
            xmlReader.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument oXmlDoc = new XmlDocument();
            oXmlDoc.Load(xmlReader);
            xmlReader.Close();
            XmlNode mXmlNode = oXmlDoc.DocumentElement;
            AddWithChildren(mXmlNode, 1);
            // Hidden on every request, so the selected-record button never shows unless other code
            // makes it visible.
            btnSelectedRecord.Visible = false;
            // ListItem.ToString returns the item text. A matching entry only enables a button;
            // nothing here disables one, so a button's starting state comes from the page markup.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "Group Firm Master - ExportToExcel":
                        Export.Enabled = true;
                        break;

                    case "Group Firm Master - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }

        }
        /// <summary>
        /// Walks the XML tree depth-first and adds every visited node whose Value is not null, such
        /// as text, to lbNodes. Element nodes have a null Value, so for
        /// &lt;Menu&gt;&lt;Item&gt;Group Firm Master - ExportToText&lt;/Item&gt;&lt;/Menu&gt; only
        /// that one string is added. Attributes are not child nodes and are never visited.
        /// </summary>
        private void AddWithChildren(XmlNode xnod,  int intLevel)
        {
            if (xnod.Value != null)
            {
                lbNodes.Items.Add(xnod.Value);
            }

            if (xnod.NodeType == XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    // recursive if current node has a child node.
                    for (XmlNode xchild = xnod.FirstChild; xchild != null; xchild = xchild.NextSibling)
                    {
                        AddWithChildren(xchild, intLevel + 1);
                    }
                }
            }
        }
        protected void btnSearch_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Cleared before the query, so if the search fails the Excel export does not pick up
            // criteria from an earlier search.
            Session.Remove("GroupFirmCriteria");
            string strSql = "";
            string strName = null;
            // An empty box lists every row. Text that already contains % is used as the LIKE
            // pattern unchanged, so "%co%" matches anywhere. Any other text becomes a prefix
            // match, so "Ab" is sent as "Ab%".
            if (txtName.Text == "")
            {
                strSql = "SELECT ID, NAME FROM GROUPFIRMMASTER ORDER by NAME"; 
            }
            else if (txtName.Text.Contains("%"))
            {
                strSql = "SELECT ID, NAME FROM GROUPFIRMMASTER WHERE NAME LIKE ? ORDER by NAME"; 
                strName = txtName.Text;
            }
            else
            {
                strSql = "SELECT ID, NAME FROM GROUPFIRMMASTER WHERE NAME LIKE ? ORDER by NAME"; 
                strName = txtName.Text + "%";
            }

            OdbcConnection objConnection = new OdbcConnection(strConn);
            try
            {
                DataSet dsGroupFirmMaster = new DataSet();
                OdbcDataAdapter aptGroupFirmMaster = new OdbcDataAdapter(strSql, objConnection);
                if (strName != null)
                {
                    aptGroupFirmMaster.SelectCommand.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = strName;
                }
                objConnection.Open();
                // For ODBC commands a timeout of 0 means the query may run without a time limit.
                aptGroupFirmMaster.SelectCommand.CommandTimeout = 0;
                aptGroupFirmMaster.Fill(dsGroupFirmMaster);
                // Reset to the first page because an index kept from an earlier, longer result
                // could exceed the new page count, and DataBind throws in that case.
                dgGroupFirmMaster.CurrentPageIndex = 0;
                dgGroupFirmMaster.DataSource = dsGroupFirmMaster;
                dgGroupFirmMaster.DataBind();
                //For Session(Crystal Report-User Defined)
                objGen.GetFilterString(txtName.Text, "", "GroupFirmCriteria");

                // This DataSet is what BindGrid and both exports read on later postbacks.
                Session["ds"] = dsGroupFirmMaster;
                // Navigators and export buttons appear only when the grid actually shows rows.
                if (dgGroupFirmMaster.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("GroupFirmMaster.aspx.cs:In btnSearch_Click Function", ex.ToString());
            }
            finally
            {
                // The adapter leaves a connection it did not open itself open, so it has to be
                // closed here, including after a failed Fill.
                if (objConnection.State == ConnectionState.Open)
                {
                    objConnection.Close(); // Close the Connection
                }
            }

        }
        protected void btnReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtName.Text = "";
            // Only the grid is cleared; Session["ds"] keeps the last result.
            dgGroupFirmMaster.DataSource = null;
            dgGroupFirmMaster.DataBind();
            navigatorSetting(false);
        }

        protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In btnSelectedRecord_Click()";
            Session["ErrorPosition"] = "Before binding of grdItemClass";
            // Uses the same three cases as the search, but the text is placed inside the SQL with
            // single quotes doubled, so O'Neil becomes 'O''Neil%'.
            string strCond = ""; 
            //For Getting Criteria
            if (txtName.Text == "")
            {
                strCond = "SELECT ID, NAME FROM GROUPFIRMMASTER ORDER by NAME";
            }
            else if (txtName.Text.Contains("%"))
            {
                strCond = "SELECT ID, NAME FROM GROUPFIRMMASTER WHERE NAME LIKE '" + txtName.Text.Replace("'", "''") + "' ORDER by NAME";
            }
            else
            {
                strCond = "SELECT ID, NAME FROM GROUPFIRMMASTER WHERE NAME LIKE '" + txtName.Text.Replace("'", "''") + "%' ORDER by NAME";
            }
            DataSet dsGroupFirmMaster;

            GenClass objGen = new GenClass();
            try
            {
                dsGroupFirmMaster = objGen.FillCombo(strConn, "", strCond);

                dgGroupFirmMaster.DataSource = dsGroupFirmMaster.Tables[0];

                Session["SessiondsSELECT"] = dsGroupFirmMaster.Tables[0].Rows.Count;

                int intSessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);

                int intFavReportPgIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                int intRowCount = Convert.ToInt32(Session["RowCount"]);

                int intFavReportPgCount = Convert.ToInt32(Session["FavReportPgCount"]);
                int intFavReportPgCountDec = intFavReportPgCount - 1;
                // Counts the rows on the last, partial page. For example, 53 rows with a page size
                // of 25 give 3, and 50 rows give 0. A page size of 0 gives 0 here instead of
                // dividing by zero.
                int intGetRecords; if (intRowCount == 0) intGetRecords = 0; else intGetRecords = intSessiondsSELECT % intRowCount;


                //To set for New Data in Last Page
                int intPageCount = Convert.ToInt32(Session["Pages"]);
                // Picks the page to show. With fewer rows than one page it shows page 0; with a
                // saved index before the last page it keeps that index; otherwise it may step back
                // a page when the last page fills up exactly.
                if (intSessiondsSELECT < intRowCount)
                {
                    dgGroupFirmMaster.CurrentPageIndex = 0;
                    dgGroupFirmMaster.DataBind();
                }
                else if (intFavReportPgIndex < intFavReportPgCountDec)
                {
                    dgGroupFirmMaster.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                    dgGroupFirmMaster.DataBind();
                }
                else if (intGetRecords == 0)
                {
                    // Example: a saved index of 2 out of 3 pages, a page size of 25, and now 50
                    // rows. The remainder is 0, so the page is stepped back to index 1 unless the
                    // row count equals Session["Pages"]; when it equals, index 2 is kept.
                    int intDecFavPages = intFavReportPgIndex - 1;
                    if (intDecFavPages < 0)
                    {
                        dgGroupFirmMaster.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                        dgGroupFirmMaster.DataBind();
                    }
                    else
                    {
                        if (intSessiondsSELECT == intPageCount)
                        {
                            dgGroupFirmMaster.CurrentPageIndex = intFavReportPgIndex;
                            dgGroupFirmMaster.DataBind();
                            Session["FavReportPgIndex"] = dgGroupFirmMaster.CurrentPageIndex;
                        }
                        else
                        {
                            dgGroupFirmMaster.CurrentPageIndex = intFavReportPgIndex - 1;
                            dgGroupFirmMaster.DataBind();
                            Session["FavReportPgIndex"] = dgGroupFirmMaster.CurrentPageIndex;
                        }
                    }
                }
                else
                {
                    dgGroupFirmMaster.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                    dgGroupFirmMaster.DataBind();
                }


                if (dgGroupFirmMaster.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }

           
                // Session["ds"] is replaced by the FillDropDown result for GROUPFIRMMASTER, and
                // later page changes and exports read that result.
                Session["ds"] = objGen.FillDropDown(strConn, "GROUPFIRMMASTER");
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("GroupFirmMaster.aspx.cs:In btnSelectedRecord_Click Function", ex.ToString());
            }

        }
        /// <summary>
        /// Shows or hides the three navigators and both export buttons together, so exporting is
        /// offered only alongside a populated grid.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
            this.Export.Visible = bVal;
            this.Text.Visible = bVal;
        }
        /// <summary>
        /// The CommandArgument is unboxed straight to int, so the navigator must pass a boxed int.
        /// After rebinding, the handler stores the index, page count and number of rows shown,
        /// which btnSelectedRecord_Click later reads back.
        /// </summary>
        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            this.dgGroupFirmMaster.CurrentPageIndex = (int)(e.CommandArgument);
            BindGrid();
            Session["FavReportPgIndex"] = dgGroupFirmMaster.CurrentPageIndex;
            Session["FavReportPgCount"] = dgGroupFirmMaster.PageCount;
            Session["OldDataSet"] = dgGroupFirmMaster.Items.Count;
            //To Set Page in Last Page

            PageCount = Convert.ToInt32(Session["FavReportMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Session["Pages"] is a page count multiplied by the rows on the page just shown. For
            // example, 3 pages while viewing a last page of 3 rows gives 9.
            Session["Pages"] = (PageCount * Oldds);

        }

        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            this.dgGroupFirmMaster.CurrentPageIndex = (int)(e.CommandArgument);
            BindGrid();
            Session["FavReportPgIndex"] = dgGroupFirmMaster.CurrentPageIndex;   // To assign Current Page Index
            Session["FavReportPgCount"] = dgGroupFirmMaster.PageCount;
            Session["OldDataSet"] = dgGroupFirmMaster.Items.Count;

            //To Set Page in Last Page
            PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Example: 4 pages while viewing a full page of 25 rows gives 100.
            // btnSelectedRecord_Click compares this product with the new row count.
            Session["Pages"] = (PageCount * Oldds);

        }
        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            this.dgGroupFirmMaster.CurrentPageIndex = (int)(e.CommandArgument);
            BindGrid();
            Session["FavReportPgIndex"] = dgGroupFirmMaster.CurrentPageIndex;
            Session["FavReportPgCount"] = dgGroupFirmMaster.PageCount;
            Session["OldDataSet"] = dgGroupFirmMaster.Items.Count;
            //To Set Page in Last Page

            PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);
            exp.WriteToLog("dgRightNav_Command", "dgRightNav_Command");


        }
        /// <summary>
        /// Rebinds from the DataSet stored in session. When the key is missing the cast gives null,
        /// and the grid binds with no rows.
        /// </summary>
        private void BindGrid()
        {
            dgGroupFirmMaster.DataSource = (DataSet)Session["ds"];
            dgGroupFirmMaster.DataBind();
        }
        protected void Export_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            //Excel Report Generation for Group Firm Master
            string strRptName = "GroupFirm Master";

            string strEmessage;
            string strFileName = string.Empty;

            // The Excel export uses a new file with a per-request name in the application folder,
            // so the content is appended to an empty file.
            string strXlsName = "GroupFirmMaster" + Guid.NewGuid().ToString("N") + ".xls";
            // A relative MapPath resolves against the folder of the current request, so the same
            // relative name also works as the URL in the window.open script below.
            strFileName = Server.MapPath(strXlsName);

            // The content is built from Session["ds"] and the stored search criteria and arrives
            // as one string, which is written to the file as is.
            strEmessage = exp.Export_Master_Excel(System.Configuration.ConfigurationManager.AppSettings["CompName"], strRptName, (string)Session["GroupFirmCriteria"], "", "", (DataSet)Session["ds"], true, true);

            System.IO.StreamWriter sw = System.IO.File.AppendText(strFileName);
            sw.WriteLine(strEmessage);
            sw.Close();
                        
            conUrl.Open();
            // Reads a flag from the settings table; ExecuteScalar gives the name column of the
            // USEEXCELOBJECT row.
            System.Data.Odbc.OdbcCommand cm = new System.Data.Odbc.OdbcCommand("select name from settings where id='USEEXCELOBJECT'", conUrl);
            string Isexcel = cm.ExecuteScalar().ToString();
            conUrl.Close(); 
            exp.WriteToLog("Excel is Status:" + Isexcel, "");
            // The first, case-insensitive comparison already accepts any casing of true, such as
            // "True", and in that case the written file is passed to SaveAsExcel.
            if (string.Equals(Isexcel,"true",StringComparison.OrdinalIgnoreCase) || string.Equals(Isexcel,"TRUE",StringComparison.Ordinal))
            {
                exp.WriteToLog("Save As Excel Function start", "File Name:" + strFileName);
                objGen.SaveAsExcel(strFileName); //save as excel
                exp.WriteToLog("Save As Excel Function End", "");
            }
            
            exp.WriteToLog("strScript:Start", "");
            string strScript = "<script language=JavaScript>window.open('" + strXlsName + "','GroupFirmMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The check keyed "clientScript" keeps the popup script from being added twice within
            // the same request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        
        }
        protected void Text_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Unlike the Excel export, no file is written to disk; the text goes straight into the
            // response as a download named GroupFirmMaster.txt.
            string strFileName = "GroupFirmMaster.txt";
            string strRptName = "Group Firm Master";
            string strDisType = "text";
            // Clear drops any page output already buffered, so the attachment holds only the
            // exported text.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + strDisType;
            string strEmessage = "";

            strEmessage = exp.Export_To_Text(System.Configuration.ConfigurationManager.AppSettings["CompName"], strRptName, "", "", "", (DataSet)Session["ds"], true, true);

            Response.Write(strEmessage);
            // Response.End stops page processing here, so no page markup is appended after the
            // text.
            Response.End();

            Export.Attributes.Add("onclick", "self.close()");
        }
    }
}
