/*
 * Prepares the report criteria page: it reads login, user type and favourite-edit values from
 * session, reads SETTINGS rows over ODBC, and fills the filter, group-by and unit-of-measure
 * controls. Most of that setup runs only on the first load. It also seeds a session-held GroupList
 * table with the user's reporting area and, when a favourite is being edited, fills the controls
 * from it and runs the generate handler. Later postbacks reuse the values kept in session under
 * keys such as GroupID, dtCra, grpList and strIsRPT_DBEnabled. On every request, after the
 * database work, the user's role-access XML file is flattened into lbNodes by AddWithChildren, and
 * that list decides whether the database selection panel is shown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
 
using System.Xml;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;

public partial class ReportCriterias : System.Web.UI.Page
{

    string contents;
    string query;
    int year, Remain, month;
    int ToDateYear, ToDateRemain, ToDateMonth;


    /// <summary>
    /// Parsed from ddlSalesfor on every request, postbacks included, so that list's selected value
    /// must always be numeric.
    /// </summary>
    int SalesFor;
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    OdbcConnection con;
    OdbcConnection con1;
    DataTable dtCr;
    string colGroup;
    string rowGroup;
    DataSet dtset;
    OdbcCommand cm;
    int rowGroupCnt = 0;
    int FirstMonth;
    OdbcCommand cmd1;
    int Colno = 0, rowNo = 0;
    OdbcDataReader rdr;
    string strQuery;
    string UserId;
    string strLoginId;
    /// <summary>
    /// t holds today's date; t1 is reused as a scratch date, first for January 1 of this year and
    /// later for the first and last day of this month.
    /// </summary>
    DateTime t, t1;
    /// <summary>
    /// Taken from session EditSalesFav; when true on first load, the saved favourite is applied and
    /// the report is generated at once.
    /// </summary>
    bool flagFav;
    string excelHtml;
    int intUserType;

    bool IsDirectExport = false;
    bool IsDirectExportToCSV = false;



    /// <summary>
    /// Only OdbcException is caught here; any other exception propagates after the finally block
    /// has closed the connections.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // FavId is read only when EditSalesFav exists, and it must exist then, since ToString
            // is called on it without a null check.
            if (Session["EditSalesFav"] != null)
            {
                flagFav = Boolean.Parse(Session["EditSalesFav"].ToString());
                strFavId = Session["FavId"].ToString();
            }

            this.Page.Header.DataBind();
            txtAreaName.Attributes.Add("readonly", "readonly");

            strLoginId = (string)Session["LoginId"];

            // An unboxing cast, so LoginType must be stored in session as an int, or an
            // InvalidCastException escapes the ODBC handler.
            intUserType = (int)Session["LoginType"];

            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            con.Open();
            t = DateTime.Today;
            UserId = (string)Session["UserId"];
            string Soecid = (string)Session["UserAreaID"];

            t1 = new DateTime(t.Year, 1, 1);
            string strFromDate = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
            string strToDate = "31-Dec-" + t1.Year;

            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before select query for SUBGROUPMASTER";


            SalesFor = Convert.ToInt32(ddlSalesfor.SelectedValue);

            lblDateMessage.Text = "";



            // ExecuteScalar needs an open connection, so con is reopened here if it is found
            // closed.
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            cmd1 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            // The FIRSTMONTH value must be integer text; a missing row makes ExecuteScalar return
            // null and ToString throw.
            FirstMonth = int.Parse(cmd1.ExecuteScalar().ToString());
            aceValue.ContextKey = "";

            if (!Page.IsPostBack)
            {
                // The setting must read "true" or "false" in any case, because bool.Parse throws
                // on any other text, including an empty result.
                string IncludeValidationFlagPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IncludeValidationFlag'");
                chkIncludeDateValidation.Checked = bool.Parse(IncludeValidationFlagPath);

                bool includeValidation = bool.Parse(IncludeValidationFlagPath);
                // When the setting is on, only user types 0 and 1 may change the date validation
                // checkbox.
                if (includeValidation.Equals(true) && intUserType != 0 && intUserType != 1)
                {
                    chkIncludeDateValidation.Enabled = false;
                }

                string activateFlagPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'ACTIVEFLAG'");
                string clmcttransactions = "TRUE";
                clmcttransactions = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsCompetitionTransactions'");

                // An empty ACTIVEFLAG setting falls back to "1".
                if (activateFlagPath == "")
                {
                    ddlActive.SelectedValue = "1";
                }
                else
                {
                    ddlActive.SelectedValue = activateFlagPath;
                }

                // ToUpper makes the test case-insensitive; any value other than "FALSE" leaves the
                // sales-for list enabled.
                if (clmcttransactions.ToUpper().Equals("FALSE"))
                {
                    ddlSalesfor.Enabled = false;
                }
                else
                { ddlSalesfor.Enabled = true; }

                Session["SalesSubTotal"] = "";
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
                // t1 moves to the first of this month, then plus one month minus one day gives its
                // last day; for 15 March 2024 that is 1 Mar, then 1 Apr, then 31 Mar.
                t1 = new DateTime(t.Year, t.Month, 1);
                lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                t1 = t1.AddMonths(1);
                t1 = t1.AddDays(-1);

                // With the first option chosen, the to-date is today; otherwise it is the month
                // end, where DaysInMonth(2024, 3) gives 31.
                if (cmbOption.SelectedIndex == 0)
                {
                    lblToDt.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                }
                else
                {
                    lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                }
                query = "";
                // Single quotes in the string arguments are doubled by EscapeSqlLiteral; the final
                // bool is written unquoted as True or False. SelDevision and UserAreaID must
                // already be in session.
                query = "Exec [prSalesanalysisLoad] '" + EscapeSqlLiteral(strLoginId) + "','" + EscapeSqlLiteral(Session["UserAreaID"].ToString()) + "','" + EscapeSqlLiteral(Session["SelDevision"].ToString()) + "','',"+chkIncludeDateValidation.Checked + "";
                Session["prSalesanalysisLoad"] = query;

                LoadCompanyCriteria();

                Session["ErrorPosition"] = "Total Record For table ";

                OdbcCommand cmConsider = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", con);
                object oconsider = cmConsider.ExecuteScalar();
                // The setting is a comma list, and each item's position becomes its value; "A,B"
                // yields items A with value "0" and B with value "1".
                string[] toBeSplit = oconsider.ToString().Split(',');
                for (int i = 0; i < toBeSplit.Length; i++)
                {

                    ddlInvTP.Items.Add(new ListItem(toBeSplit[i], i.ToString()));

                }
                query = "";
                query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' and ControlId <> 'PURCHASEVALUE' order by controlname";
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);

                //Removing the session, which stores the group By values, as the  group By criteria is 
                //reloaded whenever the page is loaded.
                Session.Remove("GroupID");
                // The view is sorted by ControlName and kept in session so that later postbacks
                // bind the same group-by rows without another query.
                DataView dt = new DataView();
                dt = ds.Tables["Category"].DefaultView;
                dt.Sort = "ControlName";
                Session["GroupID"] = dt;
                lstGroup.DataSource = dt;
                lstGroup.DataTextField = "ControlName";
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();

                Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";
                

                query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' order by controlname";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                dtCr = dsCriteria.Tables["Criteria"];
              
                Session["dtCra"] = dtCr;
                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();
                // The placeholder sits at index 0, so real filters start at index 1.
                ddlCriteria.Items.Insert(0, "Select Filter");
                Session["ErrorPosition"] = "After select query  for ITEMMASTER";


                // GroupList keeps the chosen criteria across postbacks; its primary key is Name
                // (column 1), so adding a second row with the same Name throws a
                // ConstraintException.
                dtset = new DataSet();
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                DataColumn[] pk = new DataColumn[1];
                pk[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = pk;
                Session["grpList"] = dataTable;



                // ODBC parameters bind by position to ?, so the parameter name is ignored; a null
                // UserId is sent as an empty string.
                OdbcCommand cmArea = new OdbcCommand("select AreaId from UserReportingArea where userid=?", con);
                cmArea.Parameters.AddWithValue("@userid", UserId ?? "");
                // ExecuteScalar returns null when the user has no reporting area, and then no area
                // row is seeded.
                string strAreaId = (string)cmArea.ExecuteScalar();
                               
                if (strAreaId != null)
                {

                    strAreaReportingName = objGen.getLabelName("AREA");
                    // The label loses its last two characters, then is trimmed and upper-cased;
                    // "Area: " (6 chars) becomes "Area" and then "AREA". A label shorter than two
                    // characters would throw.
                    strAreaReportingName = strAreaReportingName.Substring(0, strAreaReportingName.Length - 2).Trim().ToUpper();

                    OdbcCommand cmd2 = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                    cmd2.Parameters.AddWithValue("@id", strAreaId);
                    object objArea = cmd2.ExecuteScalar();

                    // Both a missing row (null) and a NULL column (DBNull) are skipped.
                    if (objArea != null && objArea != DBNull.Value)
                    {
                        
                        string AreaName = objArea.ToString();

                        Session["ReportingArea"] = AreaName;
                        Session["ReportingAreaID"] = strAreaId;
                        // The same text is shown in lstCriteria and used as the row's Name key,
                        // which keeps the list and the table in step.
                        lstCriteria.Items.Add(strAreaReportingName + ":  " + AreaName);

                        dataTable = (DataTable)Session["grpList"];
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = "AREA";
                        row["Name"] = strAreaReportingName + ":  " + AreaName;
                        row["ID"] = strAreaId;
                        dataTable.Rows.Add(row);
                        Session["grpList"] = dataTable;

                    }
                }


                // AllowedUOM is placed unquoted into an IN list below, so it is expected to hold
                // comma-separated IDs.
                string AllowedUOMPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AllowedUOM from UserTypeWiseUOM where UserType= " + intUserType);

                string strRPTDB = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select db_name() ");
                // The report database name is the current database name plus "_RPT"; "Sales"
                // becomes "Sales_RPT".
                string strRPT_DBName = strRPTDB + "_RPT";

                string strDefaultUOM;

                // The database list is read here, before IsRPT_DBEnabled sets it further down, so
                // the UOM source follows the list's default selection and not that setting.
                if (ddlDatabase.SelectedItem.ToString().ToUpper().Equals("LIVE"))
                {
                    if (!string.IsNullOrEmpty(AllowedUOMPath))
                    {

                        query = "select ID,UOMDescription from UOMMaster where id in (" + AllowedUOMPath + ")";
                        // When a user type has an allowed list, its own default unit applies;
                        // otherwise the global DefaultUOM setting is used.
                        strDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select DefaultUOM from UserTypeWiseUOM where UserType= " + intUserType);

                    }
                    else
                    {
                        strDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                        query = "select ID,UOMDescription from UOMMaster";
                    }
                    DataSet getUOM = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
                    if (getUOM.Tables.Count > 0)
                    {
                        ddlValueQty.DataSource = getUOM;
                        ddlValueQty.DataTextField = "UOMDescription";
                        ddlValueQty.DataValueField = "ID";
                        ddlValueQty.DataBind();
                        // The extra ReportingUnit item with value "0" is appended after binding
                        // and is the fallback when no default unit is set.
                        ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));

                        if (strDefaultUOM != "")
                        {
                            // The default unit must match one of the bound IDs, because setting
                            // SelectedValue to a value not in the list throws.
                            ddlValueQty.SelectedValue = strDefaultUOM;
                        }
                        else
                        {
                            ddlValueQty.SelectedValue = "0";
                        }
                        PanelOutputIn.Visible = true;
                    }
                }
                else
                {
                    strDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                    // This branch reads units from the _RPT database and always uses the global
                    // DefaultUOM, never the per-user-type list.
                    query = "select ID,UOMDescription from " + strRPT_DBName + ".dbo.UOMMaster";
                    DataSet getUOM = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], strRPT_DBName + ".dbo.UOMMaster", query);
                    if (getUOM.Tables.Count > 0)
                    {
                        ddlValueQty.DataSource = getUOM;
                        ddlValueQty.DataTextField = "UOMDescription";
                        ddlValueQty.DataValueField = "ID";
                        ddlValueQty.DataBind();
                        ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));
                        if (strDefaultUOM != "")
                        {
                            ddlValueQty.SelectedValue = strDefaultUOM;
                        }
                        else
                        {
                            ddlValueQty.SelectedValue = "0";
                        }
                        PanelOutputIn.Visible = true;
                    }

                }

                string isDBPath = string.Empty;
                isDBPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsRPT_DBEnabled'");

                // An empty setting or "false" selects "0"; text that is not a boolean makes
                // bool.Parse throw a FormatException.
                if (isDBPath == "" || Boolean.Parse(isDBPath.ToLower()) == false)
                {
                    ddlDatabase.SelectedValue = "0";
                }
                else if (Boolean.Parse(isDBPath.ToLower()) == true)
                {
                    ddlDatabase.SelectedValue = "1";
                }
                // Kept in session because the role check at the end of Page_Load runs on every
                // request, while this lookup runs only on first load.
                Session["strIsRPT_DBEnabled"] = isDBPath;



                if (flagFav)
                {
                    if (strFavId != "")
                    {
                        // An empty FavId skips the fill, but the report is still generated with
                        // the controls as already set.
                        FillSalesControlsFromFavCriteria(strFavId);
                    }

                    // The click handler is called directly with Page_Load's sender and arguments,
                    // so the report is produced during the first load.
                    btnGenrate_Click(sender, e);
                    btnSaveFavCriteria.Visible = true;

                }

            }

            Session["ErrorPosition"] = "Before OdbcCommand()";


            // Runs on every request; an empty or "false" IsExcelCriteria hides the Excel upload
            // controls, and "true" shows them.
            string IsShowUploadOptionFlagPath = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsExcelCriteria'");

            if (IsShowUploadOptionFlagPath == "" || Boolean.Parse(IsShowUploadOptionFlagPath.ToLower()) == false)
            {
                fuBrowseExcel.Visible = false;
                btnUploadCriteria.Visible = false;
            }
            else if (Boolean.Parse(IsShowUploadOptionFlagPath.ToLower()) == true)
            {
                fuBrowseExcel.Visible = true;
                btnUploadCriteria.Visible = true;
            }



        }

        catch (OdbcException searchException)
        {

            exp.WriteToLog("SalesAnalysis.aspx.cs :Page_Load()", searchException.ToString());

        }

        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            if (con1.State == System.Data.ConnectionState.Open)
            {
                con1.Close();
            }
        }

        // The file name is the login id followed by RoleAccess.XML under treeimgs, so login "abc"
        // reads treeimgs\abcRoleAccess.XML. Null resolvers stop the reader from fetching external
        // resources.
        XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlreader.WhitespaceHandling = WhitespaceHandling.None;
        xmlreader.XmlResolver = null;

        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.Load(xmlreader);
        xmlreader.Close();

        // Traverse through the entire document 
        XmlNode node = document.DocumentElement;

        // Process a particular node and its child nodes 
        AddWithChildren(node, 1);


        //Validating the database is live ot history
        foreach (ListItem li in lbNodes.Items)
        {
            string nodevalue = li.ToString();
            switch (nodevalue)
            {
                case "Sales Analysis - Database Selection":
                    // A missing id gives null, which also passes this test; only an explicitly
                    // empty id skips the panel.
                    if (Request.QueryString["id"] != "")
                    {
                        // Depends on strIsRPT_DBEnabled, stored on first load. An empty setting
                        // means the live database, so the panel stays hidden.
                        if (Session["strIsRPT_DBEnabled"].ToString() != "" && Boolean.Parse(Session["strIsRPT_DBEnabled"].ToString().ToLower()))
                        {
                            PanelDatabaseSelection.Visible = true;
                        }
                    }
                    break;
            }

        }
    }
    #region "User Defined Functions"

    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL literal; "it's" becomes
    /// "it''s", and null becomes an empty string.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }


    /// <summary>
    /// Walks the XML tree depth first, visiting each node before its children in document order.
    /// Element nodes have a null Value, so only nodes that carry a value, such as text, are added
    /// to lbNodes.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        string strIndent = (new string(' ', 2 * intLevel));
        string strInnerText;

        strInnerText = xnod.Value;

        if (strInnerText != null)
        {
            lbNodes.Items.Add(strInnerText);
        }


        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attrCol = xnod.Attributes;
            foreach (XmlNode attr in attrCol)
            {
            }

            //Process for child nodes 
            if (xnod.HasChildNodes)
            {
                // Children are visited in sibling order, so the list follows the order of the text
                // in the file.
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }

    }



    #endregion
}
