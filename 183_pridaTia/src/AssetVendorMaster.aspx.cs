/*
 * Lets a user search the asset vendor table by name and alias, show the matches in a paged grid,
 * reload them and export them. Page_Load first checks the session's LoginId against the access
 * rights for the current URL. If the URL is registered but the user has no right, it redirects to
 * the menu and sets isAccessDenied, which every button and navigator handler checks before doing
 * anything. Search, the navigators and btnSelectedRecord_Click each call SearchData and bind
 * dgVendor. They keep the page index, page count, item counts and the DataSet in session, where
 * the reload and export handlers read them back.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Smile.net;
using System.Data.Odbc;
using System.Xml;


namespace pridaTia
{
    public partial class AssetVendorMaster : System.Web.UI.Page
    {      
        /// <summary>
        /// Two separate Export instances: export serves search, navigator and export work, while
        /// exp serves only the Page_Load log lines.
        /// </summary>
        Export export = new Export();
        GenClass genClass = new GenClass();
        Export exp = new Export();
        string strConnectionString;
        /// <summary>
        /// Per-request copies of the VendorPgCount and VendorOldDataSet session values, used only
        /// to work out VendorPages in the navigator handlers.
        /// </summary>
        int intOldNumber;
        int intPageCount;
        /// <summary>
        /// Holds the DataSet from the latest btnSelectedRecord_Click reload, which that handler
        /// stores back as VendorDS.
        /// </summary>
        DataSet dSet;
        /// <summary>
        /// The connection and the two commands used by the access check in Page_Load; they are
        /// created fresh on each request.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;

        /// <summary>
        /// A missing setting reads as false, because Convert.ToBoolean returns false for a null
        /// string, so the non-Okta login page is used.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Runs when the ucId control initialises, which comes before Page_Load in the page
        /// lifecycle.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        { ucId.Redirect(); } 
        
        /// <summary>
        /// Set only in Page_Load. Postback event handlers run after Load, so the flag is already
        /// set by the time they test it.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

                string url = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Yields a row only when this user has a right on the first CONTROLMASTER Id whose
                // Url matches, and ExecuteScalar then returns a non-null first column.
                String queryString = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(queryString, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
                // The Url column is matched with every slash removed, so
                // "/ZalbeNo/AssetVendorMaster.aspx" is looked up as
                // "ZalbeNoAssetVendorMaster.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

                // Returns an Id only if the URL is registered at all, so pages missing from
                // CONTROLMASTER are not blocked.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");


                // Access is denied only when the page is registered and the user has no matching
                // right row.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // With endResponse false the page lifecycle keeps running after the redirect,
                    // which is why isAccessDenied must be set so the click handlers do nothing.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();

                exp.WriteToLog("AssetVendorMaster.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure during the access check, such as a missing session or an unreachable
                // database, sends the user to a login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("AssetVendorMaster.aspx.cs :Page Load ", ex.ToString());
            }

            // Each button disables itself on click and then posts back through
            // GetPostBackEventReference. A disabled button is not submitted with the form, so the
            // explicit postback call is what still raises its Click event, and a second click
            // cannot post twice.
            btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
            // Settings for the first load only. A VendorRowCount of 20 turns on paging with 20
            // rows a page, while 0 or a missing value (Convert.ToInt32(null) is 0) shows every row
            // on one page.
            if (!IsPostBack)
            {
                NavigatorSetting(false);

                int rowCount = Convert.ToInt32(Session["VendorRowCount"]);
                if (rowCount > 0)
                {
                    dgVendor.AllowPaging = true;
                    dgVendor.PageSize = rowCount;
                }
                else
                {
                    dgVendor.AllowPaging = false;
                }
            }
        }//End of Page_Load

        /// <summary>
        /// The three navigator controls are always shown or hidden together.
        /// </summary>
        public void NavigatorSetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
        }

        /// <summary>
        /// Walks the XML tree depth first and adds each node's Value to lbNodes in document order.
        /// Element nodes have a null Value, so only text-like nodes are listed, and attributes are
        /// not visited because they are not child nodes.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            XmlNode xnod2;
            string tabs = xnod.Value;
            if (tabs != null)
                lbNodes.Items.Add(tabs);

            if (xnod.NodeType == XmlNodeType.Element && xnod.HasChildNodes)
            {
                for (xnod2 = xnod.FirstChild; xnod2 != null; xnod2 = xnod2.NextSibling)
                {
                    AddWithChildren(xnod2, intLevel + 1);
                }
            }
        }//End of AddWithChildren

        #region Web Form Designer generated code

        /// <summary>
        /// Handlers are wired in InitializeComponent before base.OnInit, so they are attached
        /// before the controls' own init events fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion

        /// <summary>
        /// A new search always starts at page 0. With PageCount 3 and 20 items shown on the first
        /// page, the handler stores VendorPgIndex 0, VendorPgCount 3, VendorOldDataSet 20 and
        /// VendorPages 60.
        /// </summary>
        void btSearch_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgVendor.CurrentPageIndex = 0;
            Search();
            Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            Session["VendorPgCount"] = dgVendor.PageCount;
            Session["VendorOldDataSet"] = dgVendor.Items.Count;
            Session["VendorPages"] = dgVendor.PageCount * dgVendor.Items.Count;
            btnSelectedRecord.Visible = true;
        }

        /// <summary>
        /// Queries with the current text boxes, binds the grid at its current page index and shows
        /// the navigators only when that page has rows. It also records the filter under
        /// VendorCriteria through GetFilterString and keeps the full DataSet in VendorDS for the
        /// exports.
        /// </summary>
        public void Search()
        {

            HttpContext.Current.Session["ErrorLocation"] = "Error in Branch.aspx.cs:In Search()";
            HttpContext.Current.Session["ErrorPosition"] = "Before the function dgVendor.DataBind()";
            // Removed before the query, so criteria from an earlier search do not survive a failed
            // one.
            Session.Remove("VendorCriteria");
            try
            {
                strConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                DataSet ds = new DataSet();
                string name = txtVendorName.Text;
                string alais = txtVendorAlias.Text;
                ds = SearchData(strConnectionString, name, alais);
                // The table name must match the one SearchData passes to Fill. If the fill failed,
                // the table is missing, DataSource becomes null and the grid binds empty.
                dgVendor.DataSource = ds.Tables["AssetVendorMaster"];
                dgVendor.DataBind();

                genClass.GetFilterString(name, alais, "VendorCriteria");
                HttpContext.Current.Session["ErrorPosition"] = "After the function dgVendor.DataBind()";
               
                // Items.Count is the number of rows on the current page, not the total number of
                // matches.
                if (dgVendor.Items.Count != 0)
                {
                    NavigatorSetting(true);
                }
                else
                {

                    NavigatorSetting(false);
                }

                HttpContext.Current.Session["VendorDS"] = ds;
            }
            catch (OdbcException e)
            {
                export.WriteToLog("Brand Search Function", e.ToString());
            }
                
        }

        /// <summary>
        /// Builds the vendor query with an optional LIKE filter for each non-empty argument. ODBC
        /// parameters are positional, so each AddWithValue must follow the order of the ? marks.
        /// For example, Name "ab" with an empty Alias appends one condition and binds the single
        /// value "%ab%". Errors are logged and the DataSet is returned anyway, possibly without the
        /// AssetVendorMaster table.
        /// </summary>
        DataSet SearchData(String strConnectionString, String Name, String Alias)
        {
            OdbcConnection cn = null;
            OdbcDataAdapter da;
            DataSet ds = new DataSet();
            OdbcCommand cmd = new OdbcCommand();
            // A CommandTimeout of 0 lets the query run with no time limit.
            cmd.CommandTimeout = 0;
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
                // The always-true ID IS NOT NULL condition gives the optional filters a WHERE
                // clause to append "And" conditions to.
                String qry = "SELECT ID,VENDORNAME,VENDORALIAS FROM ASSETVENDORMASTER WHERE ID IS NOT NULL ";
                HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";
                if (!string.IsNullOrEmpty(Name))
                {
                    qry += "And VENDORNAME like ? ";
                    cmd.Parameters.AddWithValue("?", ("%" + Name + "%"));
                }


                if (!string.IsNullOrEmpty(Alias))
                {
                    qry += "And VENDORALIAS like ? ";
                    cmd.Parameters.AddWithValue("?", ("%" + Alias + "%"));
                }
                HttpContext.Current.Session["ErrorPosition"] = "After If Function";
                // The leading space keeps ORDER BY apart from the last appended condition.
                qry += " ORDER BY VENDORNAME";
                cn = new OdbcConnection(strConnectionString);
                cn.Open();
                cmd.Connection = cn;
                cmd.CommandText = qry;
                HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
                da = new OdbcDataAdapter(cmd);
                da.Fill(ds, "AssetVendorMaster");
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
            }
            catch (Exception e)
            {
                export.WriteToLog("Brands Class, Search Function",e.ToString());
            }
            finally
            {
                if (cn.State == ConnectionState.Open)
                {
                    cn.Close();
                }
            }
            return ds;
        }
        #region Button Event

        /// <summary>
        /// On an "Add" command, writes a script that opens a small popup on AssetVendorInfo.aspx
        /// with the row's CommandArgument as ID. Response.Write places it ahead of the rendered
        /// page.
        /// </summary>
        private void dgVendor_ItemCommand(object source, DataGridCommandEventArgs e)
        {

            if (e.CommandName == "Add")
            {
                string clickedID = "AssetVendorInfo.aspx?ID=" + e.CommandArgument;
                string Script = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + clickedID + "';mywin.focus();</script>";
                Response.Write(Script);
            }
        }
        #endregion
        /// <summary>
        /// Clears the filter boxes and empties the grid by binding a null source. The session
        /// paging values and VendorDS are left as they were.
        /// </summary>
        private void btReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtVendorAlias.Text = "";
            txtVendorName.Text = "";
            dgVendor.DataSource = null;
            dgVendor.DataBind();
            NavigatorSetting(false);
            btnSelectedRecord.Visible = false;
        }

        /// <summary>
        /// The command argument is the target page index. DataGrid paging needs its full source
        /// rebound, so Search re-queries and binds at that index before the session paging snapshot
        /// is refreshed as in btSearch_Click.
        /// </summary>
        void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgVendor.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
            Search();
            Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            Session["VendorPgCount"] = dgVendor.PageCount;
            Session["VendorOldDataSet"] = dgVendor.Items.Count;
            intPageCount = Convert.ToInt32(Session["VendorPgCount"]);
            intOldNumber = Convert.ToInt32(Session["VendorOldDataSet"]);
            Session["VendorPages"] = intPageCount * intOldNumber;
        }

        /// <summary>
        /// Same steps as DataGridNavigator1_Command, plus a log entry.
        /// </summary>
        void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgVendor.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
            Search();
            Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            Session["VendorPgCount"] = dgVendor.PageCount;
            Session["VendorOldDataSet"] = dgVendor.Items.Count;
            intPageCount = Convert.ToInt32(Session["VendorPgCount"]);
            intOldNumber = Convert.ToInt32(Session["VendorOldDataSet"]);
            Session["VendorPages"] = intPageCount * intOldNumber;
            export.WriteToLog("Brands Class, DataGridNavigator2_Command Function", "");
        }

        /// <summary>
        /// Same steps as DataGridNavigator1_Command.
        /// </summary>
        void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgVendor.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
            Search();
            Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            Session["VendorPgCount"] = dgVendor.PageCount;
            Session["VendorOldDataSet"] = dgVendor.Items.Count;
            intPageCount = Convert.ToInt32(Session["VendorPgCount"]);
            intOldNumber = Convert.ToInt32(Session["VendorOldDataSet"]);
            Session["VendorPages"] = intPageCount * intOldNumber;
        }

        /// <summary>
        /// Writes an export of the session's VendorDS and VendorCriteria to a file in the
        /// application folder. The file is named from the user name and a timestamp that uses a
        /// month abbreviation and a 12-hour clock. When the session IsExcel flag is true the file
        /// is passed to SaveAsExcel, and a startup script then opens it in a new window.
        /// </summary>
        private void Export_Click(object sender, System.EventArgs e)
        {
            HttpContext.Current.Session["ErrorLocation"] = "Error in AssetVendorMaster.aspx.cs:In Export_Click()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";
            String result = "";
            string sFileName = string.Empty;
            string sPath = string.Empty;
            string linkAddress = string.Empty;

            sFileName = Session["UserName"] + "_AssetVendorMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            sPath = Server.MapPath(sFileName);


            // AppendText adds to an existing file, so any file with the same name is removed
            // first.
            if (File.Exists(sPath))
                File.Delete(sPath);


         
                result = export.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], genClass.getPageHeading(Path.GetFileName(Request.Path), 1), (String)Session["VendorCriteria"], "", "", (DataSet)Session["VendorDS"], true, true);
           

            StreamWriter w = File.AppendText(sPath);
            // Write Details Info             
            w.WriteLine(result);
            w.Close();

            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
            {
                genClass.SaveAsExcel(sPath);
            }
            linkAddress = "<script language=JavaScript>window.open('" + sFileName + "','AssetVendorMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script key is registered only once for each page render.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", linkAddress);
            }
        }

        /// <summary>
        /// Replaces the page output with a text attachment built from the session's VendorDS, and
        /// Response.End stops the normal page rendering.
        /// </summary>
        private void Text_Click(object sender, System.EventArgs e)
        {
            String vFileName = "AssetVendorMaster.txt";
            String subHeading = "AssetVendorMaster";
            String vFileType = "text";

            Export exportTextClass = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + vFileName + "");
            Response.Charset = "";
            Response.ContentType = "application/vnd." + vFileType + "";
            string Text;
            Text = exportTextClass.Export_To_Text(ConfigurationManager.AppSettings["CompName"], subHeading, "", "",
                "", (DataSet)Session["VendorDS"], true, true);
            Response.Write(Text.ToString());
            Response.End();
        }

        /// <summary>
        /// Re-queries with the current filters and tries to return to the page viewed last. It
        /// keeps the saved index while it is still valid and steps back one page when the last page
        /// appears to have emptied. Example with 10 rows a page, a saved count of 3 pages and the
        /// user on index 2 with 10 items (VendorPages 30): 20 new rows gives 20 % 10 = 0 and 20 ≠
        /// 30, so the grid moves to index 1. With 30 rows it stays at 2, and with 25 rows
        /// (remainder 5) it also stays at 2.
        /// </summary>
        void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            HttpContext.Current.Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
            HttpContext.Current.Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
            String name;
            String alais;

            try
            {
                strConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                name = txtVendorName.Text;
                alais = txtVendorAlias.Text;
                dSet = SearchData(strConnectionString, name, alais);
                dgVendor.DataSource = dSet.Tables["AssetVendorMaster"];
                // A missing table counts as 0 rows.
                Session["VendorSessiondsSELECT"] = dSet.Tables.Count > 0 ? dSet.Tables[0].Rows.Count : 0;
            }
            catch (OdbcException errExecuteNonQuery)
            {
                export.WriteToLog("btnSelectedRecord_Click() Function", errExecuteNonQuery.ToString());
            }

            int dsTableCount = Convert.ToInt32(Session["VendorSessiondsSELECT"]);
            int intpgIndex = Convert.ToInt32(Session["VendorPgIndex"]);
            int intpgCount = Convert.ToInt32(Session["VendorPgCount"]);
            // The last valid page index from the previous search.
            int intPageCount = intpgCount - 1;
            int intRowCheck;
            int intRowCount = Convert.ToInt32(Session["VendorRowCount"]);
            // When paging is off the row count is 0, so the modulo is skipped to avoid dividing by
            // zero.
            if (intRowCount == 0)
            {
                intRowCheck = 0;
            }
            else
            {
                intRowCheck = dsTableCount % intRowCount;
            }

            // VendorPages is the saved page count times the item count of the page that was
            // viewed, so it equals the old total only when that page was full.
            int intPages = Convert.ToInt32(Session["VendorPages"]);
            // Fewer rows than one page always means page 0.
            if (dsTableCount < intRowCount)
            {
                dgVendor.CurrentPageIndex = 0;
                dgVendor.DataBind();
            }
            else
            {

                // Pages before the last one still exist after the reload, so the saved index is
                // kept.
                if (intpgIndex < intPageCount)
                {
                    dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
                    dgVendor.DataBind();
                }
                else
                {
                    if (intRowCheck == 0)
                    {
                        int noPgindex = intpgIndex - 1;
                        if (noPgindex < 0)
                        {
                            dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
                            dgVendor.DataBind();
                        }
                        else
                        {
                            if (dsTableCount == intPages)
                            {
                                dgVendor.CurrentPageIndex = intpgIndex;
                                dgVendor.DataBind();
                                Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
                            }
                            else
                            {
                                dgVendor.CurrentPageIndex = intpgIndex - 1;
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
                }
            }

            // As in Search, the navigators are shown only when the bound page has rows.
            if (dgVendor.Items.Count != 0)
            {
                NavigatorSetting(true);
            }
            else
            {

                NavigatorSetting(false);
            }
            // The reloaded set replaces VendorDS so the exports match the grid.
            Session["VendorDS"] = dSet;
        }
}//End of Class AssetVendorMaster
}//End of NameSpace
