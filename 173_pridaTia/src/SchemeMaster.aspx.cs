/*
 * Runs a scheme search page: it checks the user's access to this URL, lets them filter schemes by
 * name, date, licence type, area and item, shows the results in a paged grid and exports them as
 * text or Excel. checkAccess and then Page_Load decide whether the request may proceed, and the
 * accessDenied flag they set also stops postback events and rendering. A search builds a
 * stored-procedure call in GetWhereClause, binds the result to dgScheme and keeps the DataSet in
 * Session["ds"]. Paging, the selected-record refresh and both exports then work from that session
 * copy. The pager handlers save page index, page count and page size figures in session for
 * btnSelectedRecord_Click to read back.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Smile.net;

using ASP;
using System.Xml;

namespace pridaTia
{
    public partial class SchemeMaster : System.Web.UI.Page
    {
        GenClass cmGen = new GenClass();
        /// <summary>
        /// Created here, then replaced by a fresh connection in Page_Load before it is opened.
        /// </summary>
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        CustomerClass cmCust = new CustomerClass();
        string strLoginId = string.Empty;
        Report rpt = new Report();

        string Criteria = string.Empty;

        Export exp = new Export();

        string ReportHead = string.Empty;

        protected string query1 = string.Empty;

        /// <summary>
        /// Shared command field: checkAccess, Page_Load, Text_Click and NewMethodInclause each
        /// assign or fill it, so NewMethodInclause must run only after Text_Click has created a new
        /// command.
        /// </summary>
        OdbcCommand cm;

        protected int Colno;
        int Oldds;
        int PageCount;
        string SchemeId;
        string fileName;
        protected string strIndent;
        protected string strValue;

        protected string IsExcel;
        OdbcDataAdapter GloballyDa = new OdbcDataAdapter();
        StringBuilder query = new StringBuilder();
        StringBuilder queryParam = new StringBuilder();
        /// <summary>
        /// Chooses the login page used when the access check throws: DefaultOkta.aspx when true,
        /// DynamicLogin.html otherwise; a missing setting converts to false.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);


        protected string whereClause;

        private OdbcConnection conUrl;

        private OdbcCommand cmdUrl;

        /// <summary>
        /// Set by checkAccess or Page_Load when the user is denied; Page_Load, RaisePostBackEvent
        /// and Render all stop early once it is true.
        /// </summary>
        private bool accessDenied;

        protected DefaultProfile Profile
        {
            get { return (DefaultProfile)Context.Profile; }

        }
        protected global_asax ApplicationInstance
        {
            get { return (global_asax)Context.ApplicationInstance; }
        }

        protected void ucId_Init(object sender, EventArgs e)
        {
            // Runs during control initialisation, ahead of Page_Load and its access check.
            ucId.Redirect();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Access is decided before any page work; if denied, the redirect has already been
            // queued with the request still running, so Page_Load returns at once.
            checkAccess();
            if (accessDenied)
            {
                return;
            }

            try
            {
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                string Url = HttpContext.Current.Request.FilePath;
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                // Returns a row only when the user holds an access right on the control whose Url
                // matches this page.
                query1 = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query1, con);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The stored Url has every slash removed, so a request path of
                // "/app/SchemeMaster.aspx" is matched as "appSchemeMaster.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);//**** url check with master if userid retrund null
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                // Access is granted when the user has a rights row, or when the page is not
                // registered in CONTROLMASTER at all; it is refused only for a registered page
                // with no rights row for this user.
                if (!(cm.ExecuteScalar() == null) || (cmdUrl.ExecuteScalar() == null))
                {
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    accessDenied = true;
                    // Passing false keeps the request from ending here, so the page lifecycle goes
                    // on; the accessDenied flag is what stops event handling and rendering
                    // afterwards.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");
                }
                con.Close();

                exp.WriteToLog("AddNewTile.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the check, including a missing LoginId, sends the user to
                // the configured login page.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("AddNewTile.aspx.cs :Page Load ", ex.ToString());
            }
            // A denial found by this second check also ends Page_Load before any control work.
            if (accessDenied)
            {
                return;
            }
            try
            {


                strLoginId = (string)Session["LoginId"];
                lblMsg.Text = "";
                txtAreaName.Attributes.Add("readonly", "readonly");

                // Throws a NullReferenceException if the session key is absent, which the
                // OdbcException-only catch below does not handle.
                aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();

                // Labels, the licence-type list, pager visibility, the SchemeDetails URL and grid
                // page size are set only on first load; view state keeps them on postbacks.
                if (!this.Page.IsPostBack)
                {
                    lblItem.Text = cmGen.getLabelName("ITEM");
                    lblLicenceType.Text = cmGen.getLabelName("LICENCETYPE");
                    fillCombo();
                    navigatorSetting(false);
                    con.Open();
                    // Only the first matching URL is kept; ExecuteScalar returns null when no row
                    // matches, and the ToString below would then throw.
                    cm = new OdbcCommand("select distinct url from controlmaster where url like 'SchemeDetails%'  ", con);
                    object SchemeDetailsURL = cm.ExecuteScalar();
                    ViewState["SchemeDet_Url"] = SchemeDetailsURL.ToString();
                    int rowcount1 = Convert.ToInt32(Session["RowCount"]);
                    {
                        // A positive Session["RowCount"] becomes the grid page size; zero or a
                        // missing value turns paging off and shows every row.
                        if (rowcount1 > 0)
                        {
                            dgScheme.AllowPaging = true;
                            dgScheme.PageSize = rowcount1;
                        }
                        else
                        {
                            dgScheme.AllowPaging = false;
                        }
                    }

                }
                //--roleaccess
                XmlTextReader reader;
                // Reads the per-user role file named by login id from the treeimgs folder; a
                // missing or malformed file raises an exception this method's catch does not
                // handle.
                reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // Load the document

                XmlDocument myDoc = new XmlDocument();
                myDoc.Load(reader);
                reader.Close();
                XmlNode currNode = myDoc.DocumentElement;

                // Fills lbNodes with every text value in the role XML, and the switch below
                // enables a feature's control only when its exact text appears.
                AddWithChildren(currNode, 1);
                foreach (ListItem myListItem in lbNodes.Items)
                {
                    switch (myListItem.ToString())
                    {

                        case "Scheme - AddArea":
                            MyLnkButton.Enabled = true;
                            break;
                        case "Scheme - ExportToExcel":
                            Export.Enabled = true;
                            break;
                        case "Scheme - ExportToText":
                            Text.Enabled = true;
                            break;

                    }
                }

                // The absolute expiry one day in the past, Expires of 0 and no-cache together keep
                // browsers from serving a cached copy of the page.
                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SchemeMaster.aspx.cs :Page_Load()", ex.ToString());
            }
            finally
            {
                // Closes the connection opened on first load, even when a database error was
                // caught.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }


        /// <summary>
        /// Walks the XML tree depth-first: a node with a non-null Value, such as a text node, is
        /// added to lbNodes, and an element recurses into each child at intLevel + 1. Element nodes
        /// have a null Value, so only their text content is listed.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, Int32 intLevel)
        {
            // Two spaces per level, so level 1 gives 2 spaces and level 3 gives 6; the result
            // stays in the protected field.
            strIndent = new string('\x020', (2 * intLevel));
            strValue = xnod.Value;

            if (strValue != null)
            {
                lbNodes.Items.Add(strValue);
            }

            if (xnod.NodeType == XmlNodeType.Element)
            {

                XmlNode child;

                XmlNamedNodeMap xx = xnod.Attributes;
                // Writes one log entry per attribute of the element.
                foreach (var item in xx)
                {

                    XmlNode b = (XmlNode)item;

                    exp.WriteToLog("SchemeMaster.aspx.cs :Page_Load()", "xnod node loop");
                }




                if (xnod.HasChildNodes)
                {
                    for (child = xnod.FirstChild; child != null; child = child.NextSibling)
                    {
                        AddWithChildren(child, (intLevel + 1));
                    }
                }
            }
        }

        private void fillCombo()
        {

            // Lists the distinct licence types of the customers linked to the login; the login id
            // is quote-escaped because it is placed inside the SQL text.
            ddlLicenceType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct LICENCETYPEID as Id,LICENCETYPE as Name from PCustomer inner join " +
                " (select distinct customerid as CustId from fnGetCustomersOfUser('" + EscapeQuotes(strLoginId) + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by LICENCETYPE");
            ddlLicenceType.DataTextField = "Name";
            ddlLicenceType.DataValueField = "id";
            ddlLicenceType.DataBind();
            // Adds a placeholder at index 0 built from the licence label minus its last two
            // characters, so a 14-character label gives a 12-character prefix; a label shorter
            // than two characters makes Substring throw.
            ddlLicenceType.Items.Insert(0, "Select " + lblLicenceType.Text.Substring(0, lblLicenceType.Text.Length - 2));

        }

        protected void btnGo_Click(object sender, EventArgs e)
        {
            // Every new search starts from the first page, both in session and on the grid.
            Session["SchMasterPgIndex"] = 0;
            if (lblFromDt.Text != "")
            {
                bool flage = true;
                // A date with a two-digit day is 11 characters long and is checked against
                // "dd-MMM-yyyy"; any other length is checked against the one-digit-day format.
                if (lblFromDt.Text.Length == 11)
                {
                    flage = rpt.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                }
                else
                {
                    flage = rpt.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                }

                if (flage == true)
                {
                    whereClause = GetWhereClause();
                    exp.WriteToLog("SchemeMaster.aspx.cs :btnGo_Click", "whereClause -> " + whereClause);
                    dgScheme.CurrentPageIndex = 0;
                    // The grid is bound to one Search call, and Session["ds"] receives a second
                    // call with the same clause; paging and export use that second copy.
                    dgScheme.DataSource = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                    dgScheme.DataBind();
                    // Pager links and export buttons show only when the search returned rows.
                    if (dgScheme.Items.Count != 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }
                    Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                    Export.Visible = true;
                    Text.Visible = true;

                    btnSelectedRecord.Visible = true;
                }

                else
                {
                    // On a bad date the grid is emptied and the search is not run.
                    lblMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                    dgScheme.DataSource = null;
                    dgScheme.DataBind();
                }
            }

            else
            {
                whereClause = GetWhereClause();
                exp.WriteToLog("SchemeMaster.aspx.cs :btnGo_Click", "whereClause -> " + whereClause);
                dgScheme.CurrentPageIndex = 0;
                dgScheme.DataSource = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                dgScheme.DataBind();
                if (dgScheme.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                Export.Visible = true;
                Text.Visible = true;

                btnSelectedRecord.Visible = true;
            }
        }

        /// <summary>
        /// Returns an EXEC of prLoadScheme built from the filter controls, and as a side effect
        /// saves a readable summary of the filters in Session["SchemeMasterCriteria"] for the Excel
        /// heading.
        /// </summary>
        private string GetWhereClause()
        {
            strLoginId = (string)Session["LoginId"];
            // Cleared first so that a search with no filters leaves no summary from an earlier
            // search.
            Session.Remove("SchemeMasterCriteria");
            string whereCust = "";
            string whereLicencetype = "";
            Criteria = "";
            if (txtAreaName.Text.Trim() != "")
            {
                // The area name box is readonly; the area id comes from txtAreaID, which is used
                // only when a name is shown.
                whereCust = txtAreaID.Text;
            }
            int intLicType = ddlLicenceType.SelectedIndex;
            // Index 0 is the "Select ..." placeholder inserted by fillCombo, so it means no
            // licence filter.
            if (intLicType.ToString() != "0")
            {

                whereLicencetype = ddlLicenceType.SelectedValue.ToString();
            }
            whereClause = string.Empty;
            if (txtSchemeName.Text != "")
            {
                whereClause = " and SchemeMaster.Name Like '%" + txtSchemeName.Text + "%'";
                // Each filter adds a "text," part, for example "Scheme Name Like abc,Licence type
                // = X," with a trailing comma that is trimmed before saving.
                Criteria = Criteria + "Scheme Name Like " + txtSchemeName.Text + ",";
            }
            if (lblFromDt.Text != "")
            {
                whereClause = whereClause + " and Convert(DateTime,'" + lblFromDt.Text + "',23) Between SchemeMaster.FromDate and SchemeMaster.ToDate";
                Criteria = Criteria + lblFromDt.Text + " Between FromDate and ToDate,";

            }

            if (ddlLicenceType.SelectedIndex != 0)
            {
                whereClause = whereClause + "and schememaster.id in (select schemeid from schemedetails where controlid='LICENCETYPE' and controlvalue like ('%" + ddlLicenceType.SelectedValue + "%'))";
                Criteria = Criteria + "Licence type = " + ddlLicenceType.SelectedItem.Text + ",";
            }

            if (whereCust != "")
            {
                whereClause = whereClause + " and AreaParentid like '%" + whereCust + "%' ";
                Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
            }

            if (txtItemCode.Text.Trim().Length > 0)
            {
                whereClause = whereClause + "and schememaster.id in (select schemeid from schemedetails where controlid='ITEM' and controlvalue like ('%" + hdfItemid.Value + "%'))";
                Criteria = Criteria + "Item = " + txtItemCode.Text.Trim() + ",";
            }

            // Positional arguments in order: login, scheme name, date, an empty value, area id,
            // licence type id, an empty value, 0 and item id; every string value is quote-escaped
            // because the call is plain SQL text.
            whereClause = "SET QUOTED_IDENTIFIER OFF " +
                                "EXEC prLoadScheme '" + EscapeQuotes(strLoginId) + "','" + EscapeQuotes(txtSchemeName.Text) + "','" + EscapeQuotes(lblFromDt.Text) + "','','" + EscapeQuotes(whereCust) + "','" + EscapeQuotes(whereLicencetype) + "','',0,'" + EscapeQuotes(hdfItemid.Value) + "'";

            if (Criteria != "")
            {
                // Drops the trailing comma added by the last filter.
                Session["SchemeMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);

            }

            return whereClause;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a SQL string literal, for example
        /// it's becomes it''s; null is returned as null.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void BindGrid()
        {
            // Rebinds from the session copy of the last search, so changing page does not query
            // the database again.
            dgScheme.DataSource = (DataSet)Session["ds"];
            dgScheme.DataBind();
        }
        /// <summary>
        /// Shows or hides the three pager links and both export buttons together.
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
        /// Re-runs the current filters and tries to keep the user on the page saved in session,
        /// stepping back one page when the last page can no longer exist.
        /// </summary>
        protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            whereClause = GetWhereClause();
            DataSet ds4 = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
            dgScheme.DataSource = ds4;

            Session["SessiondsSELECT"] = ds4.Tables[0].Rows.Count;
            int DS1 = System.Convert.ToInt32(Session["SessiondsSELECT"]);
            int PgIndex = System.Convert.ToInt32(Session["SchMasterPgIndex"]);
            int RowCount1 = System.Convert.ToInt32(Session["RowCount"]);
            int pgcount = System.Convert.ToInt32(Session["SchMasterPgCount"]);
            // The last valid page index as recorded by the pager handlers.
            int chkpgno = pgcount - 1;
            int rem;
            if (RowCount1 != 0)
            {
                // Zero when the new row count exactly fills whole pages; a page size of 0 is
                // treated the same way to avoid dividing by zero.
                rem = DS1 % RowCount1;
            }
            else
            {
                rem = 0;
            }


            // Page count times the rows shown on the page last visited, as saved by the pager
            // handlers.
            int x = System.Convert.ToInt32(Session["Pages"]);

            // Fewer rows than one page means only page 0 exists.
            if (DS1 < RowCount1)
            {
                dgScheme.CurrentPageIndex = 0;
                dgScheme.DataBind();
            }
            else if (PgIndex < chkpgno)
            {
                dgScheme.CurrentPageIndex = System.Convert.ToInt32(Session["SchMasterPgIndex"]);
                dgScheme.DataBind();


            }
            else if (rem == 0)
            {
                int a = PgIndex - 1;
                if (a < 0)
                {
                    dgScheme.CurrentPageIndex = System.Convert.ToInt32(Session["SchMasterPgIndex"]);
                    dgScheme.DataBind();

                }
                else if (DS1 == x)
                {
                    dgScheme.CurrentPageIndex = PgIndex;
                    dgScheme.DataBind();
                    Session["SchMasterPgIndex"] = dgScheme.CurrentPageIndex;
                }
                else
                {
                    dgScheme.CurrentPageIndex = PgIndex - 1;
                    dgScheme.DataBind();
                    Session["SchMasterPgIndex"] = dgScheme.CurrentPageIndex;
                }
            }
            else
            {
                // A partly filled last page still exists, so the saved index is used unchanged.
                dgScheme.CurrentPageIndex = System.Convert.ToInt32(Session["SchMasterPgIndex"]);
                dgScheme.DataBind();

            }
            if (dgScheme.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
            Export.Visible = true;
            Text.Visible = true;
        }

        /// <summary>
        /// Streams a text file of View_SchemeInfo rows for the schemes in the last search result,
        /// reading each scheme id from the first column of Session["ds"].
        /// </summary>
        protected void Text_Click(object sender, EventArgs e)
        {
            DataSet ds = (DataSet)Session["ds"];
            Colno = ds.Tables.Count;
            SchemeId = "";

            // Joins the ids with " , ", so ids 12 and 13 give "12 , 13"; the split on ',' below
            // keeps the spaces, giving "12 " and " 13".
            for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
            { 
                if (SchemeId != "")
                {
                    SchemeId = SchemeId + " , ";
                }
                SchemeId = SchemeId + ds.Tables[0].Rows[i][0];
            }
            OdbcConnection scon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            DataSet dsTemp;
            // A fresh command must exist before NewMethodInclause, which adds its parameters to
            // this field.
            cm = new OdbcCommand();

            query = new StringBuilder();
            queryParam = new StringBuilder();
            String[] arr = SchemeId.Split(',');


            // One "?" placeholder and one parameter per id in the same order, since ODBC binds
            // parameters by position; an empty result still yields a single empty-string
            // parameter.
            NewMethodInclause(queryParam, arr, "SchemeId", OdbcType.VarChar);

            query.AppendLine(" Select * from View_SchemeInfo where SchemeId in (");
            // Removes the comma left after the last placeholder.
            query.AppendLine(queryParam.ToString().TrimEnd(','));
            query.AppendLine(") ");

            cm.CommandText = query.ToString();

            cm.Connection = scon;

            GloballyDa = new OdbcDataAdapter(cm);

            dsTemp = new DataSet();
            // The adapter opens and closes the unopened connection itself during Fill.
            GloballyDa.Fill(dsTemp);

            fileName = "SchemeMaster.txt";
            ReportHead = "Scbheme Master";
            string type = "text";
            // The page output is cleared and replaced with the text export, sent as an attachment
            // named SchemeMaster.txt.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
            Response.Charset = "";
            Response.ContentType = "application/" + "vnd." + type;

            string strout = "";
            strout = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], ReportHead, "", "", "", dsTemp, true, true);

            Response.Write(strout);
            // Ends the response here so no page markup follows the file content.
            Response.End();

            Export.Attributes.Add("onclick", "self.close()");
        }

        /// <summary>
        /// Writes the last search result to an .xls file under the site and opens it in a new
        /// browser window through a startup script.
        /// </summary>
        protected void Export_Click(object sender, EventArgs e)
        {

            DataSet ds = (DataSet)Session["ds"];
            SchemeId = "";
            string Selectedfilter = "";

            fileName = "SchemeMaster.xls";
            ReportHead = "Scheme Master";

            string strxml = string.Empty;
            string filename1 = string.Empty;
            string data1;

            IsExcel = string.Empty;


            IsExcel = (Convert.ToString(Session["ExcelFileExtension"]).ToLower());
            // The file name joins the user name and the current time to the second in 12-hour
            // form, so two exports by one user in the same second share a name.
            strxml = (String)Session["UserName"] + "_SchemeMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            filename1 = Server.MapPath(strxml);
            // A file already at that path is deleted first because the writer below appends.
            if (File.Exists(filename1))
                File.Delete(filename1);

            // The heading comes from the page title looked up by file name, plus the filter
            // summary saved by GetWhereClause.
            data1 = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["SchemeMasterCriteria"], "", "", ds, true, true);

            StreamWriter sw = File.AppendText(filename1);
            sw.WriteLine(data1);
            sw.Close();

            string strScript = "<script language=JavaScript>window.open('" + strxml + "','SchemeMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // Registers the opening script only once per response under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

            Export.Visible = true;
            Text.Visible = true;
        }

        /// <summary>
        /// The three pager handlers are identical: they move to the page in CommandArgument, which
        /// must hold a boxed int, rebind from session and save the index, page count and rows on
        /// that page for btnSelectedRecord_Click.
        /// </summary>
        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            dgScheme.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["SchMasterPgIndex"] = dgScheme.CurrentPageIndex;
            Session["SchMasterPgCount"] = dgScheme.PageCount;
            Session["OldDataSet"] = dgScheme.Items.Count;
            PageCount = System.Convert.ToInt32(Session["SchMasterPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            // Page count times rows on the current page; for 3 pages with 10 rows shown this
            // stores 30, and btnSelectedRecord_Click compares it with the new row count.
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("AddNewTile.aspx.cs :dgRightNav_Command function ", "");
        }
        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            dgScheme.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["SchMasterPgIndex"] = dgScheme.CurrentPageIndex;
            Session["SchMasterPgCount"] = dgScheme.PageCount;
            Session["OldDataSet"] = dgScheme.Items.Count;
            PageCount = System.Convert.ToInt32(Session["SchMasterPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("AddNewTile.aspx.cs :dgCenterNav_Command function ", "");
        }
        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            dgScheme.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["SchMasterPgIndex"] = dgScheme.CurrentPageIndex;
            Session["SchMasterPgCount"] = dgScheme.PageCount;
            Session["OldDataSet"] = dgScheme.Items.Count;
            PageCount = System.Convert.ToInt32(Session["SchMasterPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("AddNewTile.aspx.cs :dgLeftNav_Command function ", "");
        }

        /// <summary>
        /// Postback event handlers are skipped for a denied user, because the redirect left the
        /// page lifecycle running.
        /// </summary>
        protected override void RaisePostBackEvent(IPostBackEventHandler sourceControl, string eventArgument)
        {
            if (accessDenied)
            {
                return;
            }
            base.RaisePostBackEvent(sourceControl, eventArgument);
        }

        /// <summary>
        /// Skipping base.Render sends no page markup with the redirect response.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (accessDenied)
            {
                return;
            }
            base.Render(writer);
        }

        /// <summary>
        /// Clears every filter, the grid and the session-free controls, and hides pager, export and
        /// selected-record buttons until the next search.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            txtAreaName.Text = "";
            txtAreaID.Text = "";
            txtSchemeName.Text = "";
            lblFromDt.Text = "";
            hdfItemid.Value = string.Empty;
            txtItemCode.Text = string.Empty;
            ddlLicenceType.SelectedIndex = 0;
            dgScheme.DataSource = null;
            dgScheme.DataBind();
            navigatorSetting(false);
            Export.Visible = false;
            Text.Visible = false;
            btnSelectedRecord.Visible = false;
        }
        protected void dgScheme_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            // Uses the index sent by the grid's own pager and rebinds from Session["ds"], without
            // updating the session page figures.
            dgScheme.CurrentPageIndex = e.NewPageIndex;
            BindGrid();
        }
        protected void dgScheme_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            // Hides the first cell of every item, header and footer included.
            e.Item.Cells[0].Visible = false;
            exp.WriteToLog("AddNewTile.aspx.cs :dgScheme_ItemDataBound function ", "");
        }

        #region private void NewMethodInclause

        /// <summary>
        /// For each element appends "?," to queryParam and adds a parameter named obj plus its
        /// index, such as SchemeId0 and SchemeId1, to the shared cm command.
        /// </summary>
        private void NewMethodInclause(StringBuilder queryParam, object[] arr, string obj, OdbcType type)
        {

            for (int i = 0; i < arr.Length; i++)
            {
                queryParam.Append("?,");
                cm.Parameters.Add(new OdbcParameter(obj + i.ToString(), type)).Value = arr[i];
            }

        }

        #endregion

        /// <summary>
        /// Runs the same two lookups as Page_Load on its own connection: access is refused only
        /// when the page's URL is registered and the user has no matching rights row.
        /// </summary>
        private void checkAccess()
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                string Url = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                query1 = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query1, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                // The rights query is run first; the URL lookup runs only when no rights row was
                // found, because || stops at the first true operand.
                if (!(cm.ExecuteScalar() == null) || (cmdUrl.ExecuteScalar() == null))
                {
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    accessDenied = true;
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");
                }
                conUrl.Close();
                exp.WriteToLog("SchemeMaster.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Redirect without false ends the response, so an error during the check leaves
                // the user on the login page.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("SchemeMaster.aspx.cs :Page Load ", ex.ToString());
            }
        }
    }

}
