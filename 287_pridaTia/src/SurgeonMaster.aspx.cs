/*
 * Searches surgeon records, limited to the areas mapped to the logged-in user, and shows them in a
 * paged grid. From the grid a user can open one record in a popup and export the results to Excel
 * or text. Page_Load first checks the access tables for the current URL and sets isAccessDenied;
 * every click, grid and navigator handler wired in InitializeComponent returns early when that
 * flag is set. Page_Load then flattens a per-login role XML file into a hidden list box, whose
 * entries switch on the export buttons. btnGo_Click runs a parameterized query and stores the
 * result table, the SQL, its parameter values and paging figures in session. The paging, export
 * and reload handlers read those session entries back, so they depend on an earlier search in the
 * same session.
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
using System.Xml;
using System.Data.Odbc;

namespace pridaTia
{
	/// <summary>
	/// Summary description for SurgeonMaster.
	/// </summary>
	public class SurgeonMaster : System.Web.UI.Page
    {
        /// <summary>
        /// dmGen supplies the page heading for Excel export and the SaveAsExcel conversion.
        /// </summary>
        GenClass dmGen = new GenClass();
        DistributorClass dmDistributor = new DistributorClass();
        private string mv_Id;
        /// <summary>
        /// exp does both the logging and the building of the Excel and text export content.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Holds a readable summary of the filters from the last search, such as "SurgeonName Like
        /// smi,". It is copied to session without its trailing comma.
        /// </summary>
        private string Criteria = "";
        /// <summary>
        /// Scratch values copied from session during paging and reload. They do not persist,
        /// because a new page instance serves each request.
        /// </summary>
        int Oldds, PageCount;
        OdbcCommand cm;
        String strLoginId;
        String strAreaId;
        String areaViewId;
        /// <summary>
        /// Runs during the user control's Init, which comes before Page_Load in the page lifecycle.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set only in Page_Load, when the URL is registered but the user has no right to it.
        /// Postback event handlers run after Load on the same page instance, so they see the flag
        /// set in the same request.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A new connection is made on every request; it is closed on both the denied path
                // and the normal path of the check.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                string strPath = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only when the user holds a rights entry for the first
                // CONTROLMASTER control whose Url matches this page.
                string strSql = @"select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(strSql, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is stripped from the request path, so "/SurgeonMaster.aspx" is
                // matched as "SurgeonMaster.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");
                // Access is denied only when the URL is registered in CONTROLMASTER and the user
                // has no right to it. A page that is not registered at all passes the check.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    //If Control mapping is not done then set No Rights
                    Response.Redirect("Menu.aspx", false);
                    // Redirect with false does not end the request, and CompleteRequest skips the
                    // rest of the pipeline. The page's own event handlers still run for this
                    // postback, which is why isAccessDenied is set and checked.
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    // Returning here skips the button setup, the role XML load and the no-cache
                    // headers.
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("SurgeonMaster.aspx.cs :Page Load ", "");
               
                
            }
            catch (Exception ex)
            {
                // Any failure in the check, such as a missing session login or a database error,
                // sends the user to a login page chosen by the _IsOktaLogin setting.
                if(_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                
                Response.Redirect("DynamicLogin.html");
                   
                }
                exp.WriteToLog("SurgeonMaster.aspx.cs :Page Load ", ex.ToString());
                
            }
            // Each button is disabled on the client and then posted back through the generated
            // postback reference. A disabled submit button would not post itself, so this keeps
            // the postback while blocking a second click.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
            // The user cannot type the area name. btnGo_Click applies the area filter only when
            // both txtAreaID and txtAreaName hold text.
            txtAreaName.Attributes.Add("readonly", "readonly");
            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];
            exp.WriteToLog("strAreaId", strAreaId);
            // The paging setup runs only on the first request. The grid keeps AllowPaging and
            // PageSize in view state across postbacks.
            if (!(Page.IsPostBack))
            {
                navigatorSetting(false); // make it inactive when no records are fetched
                // A missing RowCount converts to 0, which turns paging off; a value of 25 gives 25
                // rows per page.
                int intPageSize = Convert.ToInt32(Session["RowCount"]);
              
                if (intPageSize > 0)
                {
                    dgDistributors.AllowPaging = true;
                    dgDistributors.PageSize = intPageSize;
                }
                else
                {
                    dgDistributors.AllowPaging = false;
                }
            }
            //Read the XML file
            XmlTextReader reader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver set, external DTDs and entities are not fetched while the file
            // loads.
            reader.XmlResolver = null;
            //Load Reader
            XmlDocument doc = new XmlDocument();

            doc.Load(reader);
            reader.Close();

            //Load First Node
            XmlNode dbNode = doc.DocumentElement;
            AddWithChildren(dbNode, 1);
       

            // Only these two exact text values matter; any other entry is ignored. Enabled is only
            // ever set to true here.
            foreach (ListItem lstItem in lbNodes.Items)
            {
                switch (lstItem.ToString())
                {
                    
                    case "Surgeon - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Surgeon - ExportToText":
                        Text.Enabled = true;
                        break;
                }

                
            }
            // The page expires at once and is not cached, so returning to it by history refetches
            // it from the server.
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }

        /// <summary>
        /// Walks the tree depth-first in document order. Elements have a null Value, so only
        /// text-bearing nodes under them are added; for example,
        /// &lt;r&gt;&lt;a&gt;X&lt;/a&gt;&lt;/r&gt; adds just "X". The walk starts at
        /// DocumentElement, so the XML declaration is never added.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            if (xnod.Value != null)
            {
                lbNodes.Items.Add(xnod.Value);
            }

            if (xnod.NodeType == XmlNodeType.Element)
            {
                for (int j = 0; j < xnod.Attributes.Count; j++)
                {
                    XmlNode attrX = xnod.Attributes[j];
                }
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
        /// <summary>
        /// Event handlers, Page_Load included, are attached in InitializeComponent before
        /// base.OnInit raises Init.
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
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.Export.Click += new System.EventHandler(this.Export_Click);
            this.Text.Click += new System.EventHandler(this.Text_Click);
            this.dgDistributors.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributors_ItemCommand);
            this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
            this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
            this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// Builds the search from the filled filters, binds the first page of results, and saves
        /// what the paging, export and reload handlers need.
        /// </summary>
        private void btnGo_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The old summary is removed first, so a search with no filters does not carry the
            // previous criteria into the export heading.
            Session.Remove("DistMasterCriteria");
            areaViewId = System.String.Empty;;
            Criteria = "";
            string connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            OdbcConnection myCon = new OdbcConnection(connectionString.Trim());
            myCon.Open();
            areaViewId=txtAreaID.Text;
            Session["areaViewId"] = areaViewId;
            string strWhere = "";
            Session["ErrorLocation"] = "Error in SurgeonMaster.aspx.cs :btnGo_Click()";
            Session["ErrorPosition"] = "Before Select Branch";
            try
            {
                string criteria = "";
                List<OdbcParameter> parameters = new List<OdbcParameter>();

                // Each filled filter appends one ? marker and one parameter in the same order,
                // because ODBC binds parameters by position. Name "smi" with ERP "E1" gives "...
                // SurgeonName LIKE ? AND ... ERPCode LIKE ?" bound to "%smi%" and "%E1%".
                if (!string.IsNullOrEmpty(txtName.Text))
                {
                    strWhere = strWhere + " AND SurgeonMaster.SurgeonName LIKE ?";
                    criteria += "SurgeonName Like " + txtName.Text + ",";
                    parameters.Add(new OdbcParameter("SurgeonName", "%" + txtName.Text + "%"));
                }
                if (!string.IsNullOrEmpty(txtERPCode.Text))
                {
                    strWhere = strWhere + " AND SurgeonMaster.ERPCode LIKE ?";
                    criteria += "ERPCode Like " + txtERPCode.Text + ",";
                    parameters.Add(new OdbcParameter("ERPCode", "%" + txtERPCode.Text + "%"));
                }
                if (!string.IsNullOrEmpty(txtAreaID.Text) && !string.IsNullOrEmpty(txtAreaName.Text))
                {
                    // The area id is wrapped in %, so any AreaParentId that contains the id as a
                    // substring matches.
                    strWhere = strWhere + " AND AreaParentId LIKE ?";
                    criteria += "Area = " + txtAreaName.Text + ",";
                    parameters.Add(new OdbcParameter("AreaParentId", "%" + txtAreaID.Text + "%"));
                }

                exp.WriteToLog("criteria", criteria);
                Session["ErrorPosition"] = "After Select Area";

                // The derived table keeps areas whose AreaParentId contains any of the user's
                // mapped area ids. DISTINCT drops the repeat rows that appear when a surgeon's
                // area matches more than one mapping.
                string strQry = @"
                    SELECT DISTINCT SurgeonMaster.Id, SurgeonMaster.SurgeonNAME, SurgeonMaster.ERPCODE, ContactNo, EmailId, Area 
                    FROM SurgeonMaster, 
                    (SELECT areaid, area FROM AreaParentList, 
                    (SELECT userareaid FROM UserAreaMapping WHERE UserId = ?) AS a 
                    WHERE AreaParentId LIKE '%' + a.UserAreaId + '%') AS usermultiarea 
                    WHERE SurgeonMaster.areaid = usermultiarea.areaid " + strWhere + " ORDER BY SurgeonNAME";

                // The UserId marker comes first in the SQL text, ahead of the filter markers, so
                // its parameter is inserted at index 0.
                parameters.Insert(0, new OdbcParameter("UserId", strLoginId));

                using (OdbcCommand myCommand = new OdbcCommand(strQry, myCon))
                {
                    myCommand.Parameters.AddRange(parameters.ToArray());

                    using (OdbcDataAdapter da = new OdbcDataAdapter(myCommand))
                    {

                        DataTable ds = new DataTable();
                        da.Fill(ds);

                        // Keep the SQL Query in Session so that it can be used to fetch Selected Records
                        Session["whereClause"] = strQry;
                        // Only the parameter values are stored, as a List<object>.
                        // btnSelectedRecord_Click casts to exactly that type and binds the values
                        // back in this order.
                        Session["whereParameters"] = parameters.ConvertAll(p => p.Value);

                        // The page index is reset before binding, since a new result may have
                        // fewer pages than the page that was shown.
                        dgDistributors.CurrentPageIndex = 0;
                        dgDistributors.DataSource = ds;
                        dgDistributors.DataBind();
                        Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                        Session["DistMasterPgCount"] = dgDistributors.PageCount;
                        Session["OldDataSet"] = dgDistributors.Items.Count;
                        // Pages is the page count times the rows on the current page. For 53 rows
                        // at 25 per page on the first page, that is 3 × 25 = 75.
                        Session["Pages"] = dgDistributors.PageCount * dgDistributors.Items.Count;
                    }
                }

                if (dgDistributors.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                Session["ErrorPosition"] = "Before Search";
                // This stores the DataTable itself. BindGrid rebinds from it, and the export
                // handlers cast it back to DataTable.
                Session["ds"] = dgDistributors.DataSource;

                Criteria = criteria;
                if (Criteria != "")
                {
                    // The trailing comma is removed, so "SurgeonName Like smi,ERPCode Like E1," is
                    // stored as "SurgeonName Like smi,ERPCode Like E1".
                    Session["DistMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
                }
                Export.Visible = true;
                Text.Visible = true;
                btnSelectedRecord.Visible = false;
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SurgeonMaster.aspx.cs :fillCombo()", ex.ToString());
            }
        }
        /// <summary>
        /// Rebinds from the table kept in session without querying again. The caller must set
        /// CurrentPageIndex first.
        /// </summary>
        private void BindGrid()
        {

            dgDistributors.DataSource = Session["ds"];
            dgDistributors.DataBind();

        }
        /// <summary>
        /// Clears the filters and the grid and hides navigation and export. The session entries
        /// from the last search are left in place.
        /// </summary>
        private void btnReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            txtERPCode.Text = "";
            txtName.Text = "";
            dgDistributors.DataSource = null;
            dgDistributors.DataBind();
            navigatorSetting(false);
            Export.Visible = false;
            Text.Visible = false;
            btnSelectedRecord.Visible = false;
            txtAreaName.Text = System.String.Empty;;
            txtAreaID.Text = System.String.Empty;;
        }
        private void dgLeftNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // CommandArgument must be an int page index, or the cast throws. The three navigator
            // handlers differ only in their log lines. Each one refreshes the session paging
            // figures that btnSelectedRecord_Click reads.
            dgDistributors.CurrentPageIndex =
                (int)e.CommandArgument;
            BindGrid();
            Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
            Session["DistMasterPgCount"] = dgDistributors.PageCount;
            Session["OldDataSet"] = dgDistributors.Items.Count;
            PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }
        private void dgCenterNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistributors.CurrentPageIndex =
                (int)e.CommandArgument;
            BindGrid();
            Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
            Session["DistMasterPgCount"] = dgDistributors.PageCount;
            Session["OldDataSet"] = dgDistributors.Items.Count;
            PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("SurgeonMaster.aspx.cs :", "dgCenterNav_Command");
        }

        private void dgRightNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistributors.CurrentPageIndex =
                (int)e.CommandArgument;
            BindGrid();
            Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
            Session["DistMasterPgCount"] = dgDistributors.PageCount;
            Session["OldDataSet"] = dgDistributors.Items.Count;
            PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds; ;
            exp.WriteToLog("SurgeonMaster.aspx.cs :", "dgRightNav_Command");
        }

        /// <summary>
        /// Shows or hides the three navigators together.
        /// </summary>
        private void navigatorSetting(Boolean bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }
        private void Export_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            string path = "";
            string f = string.Empty;
            string dataGridPath = string.Empty;
            // The name is made unique per user and second from UserName, "_SurgeonMaster_" and an
            // invariant-culture timestamp. The invariant culture keeps the month abbreviation
            // independent of the server locale.
            f = ((string)Session["UserName"]) + "_SurgeonMaster_" + DateTime.Now.ToString("yyyyMMMddHHmmss",System.Globalization.CultureInfo.InvariantCulture) + ".xls";

            dataGridPath = MapPath(f);
            if (System.IO.File.Exists(dataGridPath))
            {
                // Any existing file is deleted so that AppendText below starts from an empty file.
                System.IO.File.Delete(dataGridPath);
            }
            DataTable dt = (DataTable)Session["ds"];
            DataSet ds = new DataSet();
            // A copy is added because the session table can already belong to a DataSet after
            // btnSelectedRecord_Click. A DataTable cannot be added to a second DataSet.
            ds.Tables.Add(dt.Copy());
            // The returned string is the export content, which is written into the .xls file.
            path = exp.Export_Master_Excel(System.Configuration.ConfigurationManager.AppSettings["CompName"], dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1),
                (string)Session["DistMasterCriteria"], "", "", ds, true, true);

            //ChangePalette
            //Start Here
            System.IO.StreamWriter fs = System.IO.File.AppendText(dataGridPath);
            fs.WriteLine(path);
            fs.Close();
            //End Here

            //For Save as Excel CR Change
            //Start Here
            bool Excel = Convert.ToBoolean(Session["IsExcel"].ToString());
            // When the IsExcel session flag is set, the written file is passed to SaveAsExcel.
            if (Excel)
            {
                dmGen.SaveAsExcel(dataGridPath);
            }
            //End Here
            string strdisplay = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(f) + "','SurgeonMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script opens the generated file by its page-relative name in a named window. It
            // is registered at most once per request under its key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strdisplay);
            }
        }
        private void Text_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string fileName = "SurgeonMaster.txt";
            string title = "Surgeon Master";
            string format = "text";              

            // The response is cleared so that only the text export reaches the browser, sent as an
            // attachment named SurgeonMaster.txt.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + format;
            string path = "";
            DataTable dt = (DataTable)Session["ds"];
            DataSet ds = new DataSet();
            // The table is copied for the same reason as in Export_Click: it may already belong to
            // a DataSet.
            ds.Tables.Add(dt.Copy());
            path = exp.Export_To_Text(System.Configuration.ConfigurationManager.AppSettings["CompName"], title, "", "", "", ds, true, true);
            Response.Write(path);
            // Response.End finishes the response once the export text has been written.
            Response.End();

            Export.Attributes.Add("onclick", "self.close()");
        }
        /// <summary>
        /// CommandArgument carries the surgeon id. It is URL-encoded into the details link, which
        /// is then JavaScript-encoded into a popup script written straight into the response.
        /// </summary>
        private void dgDistributors_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            mv_Id = (string)e.CommandArgument;
            string ss = "SurgeonDetails.aspx?id=" + HttpUtility.UrlEncode(mv_Id);
            string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(ss) + "';mywin.focus();</script>";
            Response.Write(strScript);
        }
        /// <summary>
        /// Reruns the saved search and picks a page index that keeps the user close to where they
        /// were when the row count has changed.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            Session["ErrorLocation"] = "Error in SurgeonMaster.aspx.cs :btnSelectedRecord_Click()";
            Session["ErrorPosition"] = "Before Select Branch";
            try
            {
                string strWhere = "";
                 strWhere = (string)Session["whereClause"];
                // no recs are modified or deleted so no need for check
                // The saved query has its values as ? markers: they are bound again, in their order.
                OdbcDataAdapter daSelected = new OdbcDataAdapter(strWhere, System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                foreach (object value in (List<object>)Session["whereParameters"]) daSelected.SelectCommand.Parameters.AddWithValue("?", value);
                System.Data.DataSet ds = new DataSet();
                daSelected.Fill(ds);
                dgDistributors.DataSource = ds;
                // The new row count drives the choice of page below.
                Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;


                int PgCnt, Onds, NX;
                int pgindx = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                int PgSize = Convert.ToInt32(Session["RowCount"]);
                PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
                PgCnt = PageCount - 1;
                if (PgSize == 0)
                {
                    Onds = 0;
                }
                else
                {
                    // Onds is the number of rows on the new last page, and 0 means the rows fill
                    // whole pages. With a page size of 0, the else branch always runs and ends on
                    // the saved index.
                    Onds = Convert.ToInt32(Session["SessiondsSELECT"]) % PgSize;
                }
                Oldds = Convert.ToInt32(Session["Pages"]);
                int NwPgCnt = Convert.ToInt32(Session["SessiondsSELECT"]);
                // A result smaller than one page always shows page 0.
                if (NwPgCnt < PgSize)
                {
                    dgDistributors.CurrentPageIndex = 0;
                    dgDistributors.DataBind();
                }
                else
                {
                    // When the user was not on the last old page, that page still exists, so the
                    // saved index is kept.
                    if (pgindx < PgCnt)
                    {
                        dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                        dgDistributors.DataBind();
                    }
                    else
                    {
                        if (Onds == 0)
                        {
                            NX = pgindx - 1;
                            if (NX < 0)
                            {
                                dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                                dgDistributors.DataBind();
                            }
                            else
                            {
                                // Example: 25 per page, with 53 old rows and the user on the last
                                // page (index 2, 3 rows), gives Pages = 3 × 3 = 9. A new count of
                                // 50 gives Onds 0 and 50 ≠ 9, so index 1 is shown, because pages 0
                                // and 1 are all that remain.
                                if (NwPgCnt == Oldds)
                                {
                                    dgDistributors.CurrentPageIndex = pgindx;
                                    dgDistributors.DataBind();
                                    Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                                }
                                else
                                {
                                    dgDistributors.CurrentPageIndex = pgindx - 1;
                                    dgDistributors.DataBind();
                                    Session["SurgMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                                }
                            }

                        }
                        else
                        {
                            dgDistributors.CurrentPageIndex = Convert.ToInt32(Session["SurgMasterPgIndex"]);
                            dgDistributors.DataBind();
                        }                        
                    }
                }
                if (dgDistributors.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                Session["ErrorPosition"] = "Before Search";
                // The DataTable is stored, as in btnGo_Click, so the export handlers and BindGrid
                // work on the refreshed rows.
                Session["ds"] = ds.Tables[0];
                Export.Visible = true;
                Text.Visible = true;
                btnSelectedRecord.Visible = false;
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SurgeonMaster.aspx.cs :btnSelectedRecord_Click()", ex.ToString());
            }
        }
        /// <summary>
        /// Writes a log line at the end of every request for this page.
        /// </summary>
        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            exp.WriteToLog("SurgeonMaster.aspx.cs :", "btnSelectedRecord_Click()");

        }
        protected void MyLnkButton_Click(object sender, System.EventArgs e)
        {
            // Passes the user's area id and the currently chosen area id to the area tree page,
            // which opens in its own popup window.
            string Id = "ViewAreaTreeImage.aspx?parentName=SurgeonMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
            string strScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(Id) + "';mywin.focus();</script>";

            Response.Write(strScript);
        }
        #region Declaration

        protected UserControl_RedirectToLogin ucId;

        protected System.Web.UI.WebControls.Label lblName;

        protected System.Web.UI.WebControls.TextBox txtName;

        protected System.Web.UI.WebControls.Label lblERPCode;

        protected System.Web.UI.WebControls.TextBox txtERPCode;

        protected System.Web.UI.WebControls.LinkButton MyLnkButton;

        protected System.Web.UI.WebControls.TextBox txtAreaName;

        protected System.Web.UI.WebControls.Button btnGo;

        protected System.Web.UI.WebControls.Button btnReset;

        protected System.Web.UI.WebControls.Button btnSelectedRecord;


        protected System.Web.UI.WebControls.DropDownList ddlArea;

        protected System.Web.UI.WebControls.Button Export;

        protected System.Web.UI.WebControls.Button Text;

        protected System.Web.UI.WebControls.DataGrid dgDistributors;

        protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;

        protected Smile.net.DataGridNavigator dgLeftNav;

        protected Smile.net.DataGridNavigator dgCenterNav;

        protected Smile.net.DataGridNavigator dgRightNav;

        /// <summary>
        /// Filled from the role XML on every load; its text entries decide whether the export
        /// buttons are enabled.
        /// </summary>
        protected System.Web.UI.WebControls.ListBox lbNodes;

        /// <summary>
        /// Holds the chosen area id, which is used as the area LIKE filter and passed to the area
        /// tree page.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtAreaID;

        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        /// <summary>
        /// Both are used only by the access check in Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Read from app settings when the page is created. A missing setting gives null, which
        /// Convert.ToBoolean turns into false.
        /// </summary>
        bool _IsOktaLogin=System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
     
        #endregion
    }
}
