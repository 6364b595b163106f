/*
 * Search page for target records. On first load Page_Load fills the filter dropdowns and sets grid
 * paging from Session["RowCount"]. On every request it reads a per-login role-access XML file to
 * enable the export buttons. btnGo_Click and btnSelectedRecord_Click build SQL through
 * GetWhereClause, bind dgTarget and cache the result in Session["ds"], which BindGrid, the paging
 * handlers and both exports reuse. The three navigator handlers store page index, page count and
 * row counts in session keys that btnSelectedRecord_Click reads back to choose a page.
 * Export_Click writes an .xls file beside the page, and Text_Click streams a text download.
 */
using System;
using Smile.net;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using System.Data.Odbc;
using System.IO;

public partial class TargetMaster : System.Web.UI.Page
{
    /// <summary>
    /// Scratch copies used only by the navigator handlers to compute Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Opened on first load and closed in Page_Load's finally block.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    CustomerClass cmCust = new CustomerClass();
    Report rpt = new Report();
    private OdbcCommand cm;
    String strConn;
    /// <summary>
    /// Readable summary of the active filters, built by GetWhereClause and passed through session
    /// to the Excel header.
    /// </summary>
    string Criteria = "";
    Export exp = new Export();
    string strQuery = "";
    string strGrpAppNotIn = "";
    /// <summary>
    /// Login id from session, used to pick the role-access XML file name.
    /// </summary>
    string strLoginId;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strLoginId = (string)Session["LoginId"];
            lblMsg.Text = "";

            if (this.Page.IsPostBack == false)
            {

                strQuery = "Select id from settings where name='GroupApplicabilityNotIn'";
                strGrpAppNotIn = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);




                fillCombo();

                navigatorSetting(false);
                con.Open();
                // Session["RowCount"] is the page size; a missing value converts to 0, which turns
                // paging off.
                int m = Convert.ToInt32(Session["RowCount"]);
                if (m > 0)
                {
                    dgTarget.AllowPaging = true;
                    dgTarget.PageSize = m;
                }
                else
                {
                    dgTarget.AllowPaging = false;
                }
            }

            // Runs on postbacks too, and loads treeimgs\<LoginId>RoleAccess.XML under the
            // application root. With DtdProcessing.Prohibit a file containing a DTD makes Load
            // throw an XmlException, which the OdbcException handler below does not catch.
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.DtdProcessing = DtdProcessing.Prohibit;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();
            XmlNode root = doc.DocumentElement;
            // Flattens the text values of the whole document into lbNodes; the loop below matches
            // those entries against the permission names.
            AddWithChildren(root, 1);

                // Only exact, case-sensitive matches enable a button; other entries are ignored.
                foreach (ListItem li in lbNodes.Items)
                {
                    switch (li.ToString())
                    {
                        case "Target - ExportToExcel":
                            Export.Enabled = true;
                            break;
                        case "Target - ExportToText":
                            Text.Enabled = true;
                            break;
                    }
                }
            // An expiry date in the past plus no-cache makes the browser fetch the page again
            // instead of showing a stored copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (OdbcException se)
        {
            exp.WriteToLog("TargetMaster.aspx.cs :Page_Load()", se.ToString());
        }
        finally
        {
            // Closes the connection only if it was opened, which happens only on first load.
            if (con.State == System.Data.ConnectionState.Open)
                con.Close();
        }
    }

    /// <summary>
    /// Depth-first recursive walk. Only nodes with a non-null Value (text, CDATA, comments) are
    /// added. Elements have a null Value, so they contribute only through their children. For
    /// example, &lt;a&gt;&lt;b&gt;Target - ExportToExcel&lt;/b&gt;&lt;/a&gt; adds one list item.
    /// Attribute values are read but never added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpacer = new string(' ', 2 * intLevel);

        string val = xnod.Value;
        if (val != null)
        {
            val = val.ToString();
            lbNodes.Items.Add(val);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attColl = xnod.Attributes;
            foreach (XmlNode att in attColl)
            {
                string attName = att.Value;
            }

            if (xnod.HasChildNodes)
            {
                for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, intLevel + 1);
                }
            }
        }
    }//Function: AddWithChildren() ends here...  

    /// <summary>
    /// Each dropdown gets a placeholder inserted at index 0 after DataBind. GetWhereClause treats
    /// SelectedIndex 0 as "no filter", so these inserts must stay after binding.
    /// </summary>
    private void fillCombo()
    {

        // The union yields three rows with fixed ids 1, 2 and 3 for distributor, salesman and
        // party. These ids are what TargetMaster.TargetOf is compared against.
        ddlTargetOf.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
            "", "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' " +
            "union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' " +
            "union select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name");
        ddlTargetOf.DataTextField = "Name";
        ddlTargetOf.DataValueField = "id";
        ddlTargetOf.DataBind();
        ddlTargetOf.Items.Insert(0, "Select TargetOf");

        strQuery = "SELECT distinct reportcontrolmaster.ControlId as Id, reportcontrolmaster.ControlName as Name FROM  REPORTCONTROLMASTER  ";
        strQuery += " where ControlId in ( select controlid from TargetClassification)";
        strQuery += " order by name";

        ddlClassification.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
            "", strQuery);
        ddlClassification.DataTextField = "Name";
        ddlClassification.DataValueField = "id";
        ddlClassification.DataBind();

        // "Total" at index 0 means no classification filter is applied.
        ddlClassification.Items.Insert(0, "Total");

        ddlUOM.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
            "SELECT Id as Id, UOMDescription as Name FROM UOMMASTER order by name");
        ddlUOM.DataTextField = "Name";
        ddlUOM.DataValueField = "id";
        ddlUOM.DataBind();
        ddlUOM.Items.Insert(0, "Select UOM");

        ddlTargetType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
            "SELECT Id as Id, Name as Name FROM SUBGROUPMASTER WHERE GROUPID='TARGETTYPE' order by name");
        ddlTargetType.DataTextField = "Name";
        ddlTargetType.DataValueField = "id";
        ddlTargetType.DataBind();
        ddlTargetType.Items.Insert(0, "Select TargetType");
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        bool IsDateValid;

        // Only the from-date is validated. An 11-character value has a two-digit day and is
        // checked as dd-MMM-yyyy; shorter input is checked as d-MMM-yyyy.
        if (txtFromDt.Text != "")
        {

            IsDateValid = true;
            if (txtFromDt.Text.Length == 11)
            {
                IsDateValid = rpt.ValidateDate(txtFromDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                IsDateValid = rpt.ValidateDate(txtFromDt.Text, "d-MMM-yyyy");
            }
            if (IsDateValid)
            {
                string strSearch = GetWhereClause();
                // Resets to page 0 before binding because the new result may have fewer pages than
                // the current index, which DataGrid rejects.
                dgTarget.CurrentPageIndex = 0;
                dgTarget.DataSource = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
                dgTarget.DataBind();
                if (dgTarget.Items.Count > 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }

                // Runs the search a second time to fill Session["ds"], the cache that BindGrid,
                // the navigators and the exports read.
                Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
                // These lines run after navigatorSetting, so the export buttons show even when an
                // empty result just hid them.
                Export.Visible = true;
                Text.Visible = true;
                btnSelectedRecord.Visible = true;
            }
            else
            {
                // An invalid date clears the grid but leaves the earlier Session["ds"] in place.
                lblMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                dgTarget.DataSource = null;
                dgTarget.DataBind();
            }

        }
        else
        {
            // Without a from-date, the same search runs with no date validation.
            string strSearch = GetWhereClause();
            dgTarget.CurrentPageIndex = 0;
            dgTarget.DataSource = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
            dgTarget.DataBind();
            if (dgTarget.Items.Count > 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = true;
        }
    }

    /// <summary>
    /// Each condition is prefixed with " and " so it can follow the join predicate. Single quotes
    /// are doubled for SQL literals; for example, O'Neil becomes '%O''Neil%'.
    /// </summary>
    private string GetWhereClause()
    {
        // Cleared first so a search with no filters leaves no stale summary for the Excel export.
        Session.Remove("TargetMasterCriteria");
        Criteria = "";
        String strSearch = "";


        if (txtTargetName.Text != "")
        {
            strSearch = " and TargetMaster.Name Like '%" + txtTargetName.Text.Replace("'", "''") + "%'";
            Criteria = Criteria + "Target Name Like " + txtTargetName.Text + ",";
        }

        if (txtFromDt.Text != "")
        {
            strSearch = strSearch + " and TargetDetails.FromDate>='" + txtFromDt.Text.Replace("'", "''") + "' ";
            Criteria = Criteria + txtFromDt.Text + " Between FromDate and ToDate,";
        }
        if (txtToDt.Text != "")
        {
            strSearch = strSearch + " and TargetDetails.ToDate<='" + txtToDt.Text.Replace("'", "''") + "' ";
            Criteria = Criteria + txtFromDt.Text + " Between FromDate and ToDate,";
        }

        if (ddlDistributionLevel.SelectedIndex != 0)
        {
            strSearch = strSearch + " and TargetMaster.DistributionLevel = '" + ddlDistributionLevel.SelectedValue.Replace("'", "''") + "'";
            Criteria = Criteria + "DistributionLevel type = " + ddlDistributionLevel.SelectedItem.Text + ",";
        }

        if (ddlTargetOf.SelectedIndex != 0)
        {
            strSearch = strSearch + " and TargetMaster.TargetOf = '" + ddlTargetOf.SelectedValue.Replace("'", "''") + "' ";
            Criteria = Criteria + "TargetOf type = " + ddlTargetOf.SelectedItem.Text + ",";
        }

        if (ddlUOM.SelectedIndex != 0)
        {
            strSearch = strSearch + " and TargetMaster.UOM = '" + ddlUOM.SelectedValue.Replace("'", "''") + "' ";
            Criteria = Criteria + "TargetOf type = " + ddlUOM.SelectedItem.Text + ",";
        }

        if (ddlClassification.SelectedIndex != 0)
        {
            strSearch = strSearch + " and TargetMaster.Classification = '" + ddlClassification.SelectedValue.Replace("'", "''") + "' ";
            Criteria = Criteria + "TargetOf type = " + ddlClassification.SelectedItem.Text + ",";
        }

        if (ddlTargetType.SelectedIndex != 0)
        {
            strSearch = strSearch + " and TargetMaster.TargetType = '" + ddlTargetType.SelectedValue.Replace("'", "''") + "' ";
            Criteria = Criteria + "TargetOf type = " + ddlTargetType.SelectedItem.Text + ",";
        }

        // Wraps the collected conditions in the join query. Distribution level codes 1, 2 and 3
        // map to labels, and any other code becomes NULL because the CASE has no ELSE. FromDate
        // and ToDate are the earliest and latest detail dates per target, formatted with style 103
        // (dd/mm/yyyy).
        strSearch = "SELECT distinct TargetMaster.Id as ID,TargetMaster.Name, " +
                    "case when distributionLevel='1' then 'Primary' " +
                    " when distributionLevel='2' then 'Secondary' " +
                    "when distributionLevel='3' then 'Tertiary' end as distributionLevel, " +
                    "classification, " +
                    "Convert(varchar,min(TargetDetails.FromDate),103) As FromDate, " +
                    "Convert(varchar,max(TargetDetails.ToDate),103) As ToDate " +
                    "FROM TargetMaster, TargetDetails " +
                    "where targetMaster.id=TargetDetails.TargetMasterId " + strSearch;


        // Grouping by the master columns collapses multiple detail rows into one line per target,
        // matching the MIN/MAX aggregates.
        strSearch = strSearch + "  group by TargetMaster.Id,TargetMaster.Name, TargetMaster.DistributionLevel, "
            + "TargetMaster.Classification  ";
           
        if (Criteria != "")
        {
            // Drops the trailing comma; "Target Name Like abc," becomes "Target Name Like abc".
            Session["TargetMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
        }

        return strSearch;
    }

    /// <summary>
    /// Rebinds from the cached DataSet without re-querying, so the caller must set CurrentPageIndex
    /// first.
    /// </summary>
    private void BindGrid()
    {

        DataSet dataSet = (DataSet)Session["ds"];
        dgTarget.DataSource = dataSet;
        dgTarget.DataBind();

    }

    /// <summary>
    /// Shows or hides the three navigator controls and both export buttons together.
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
    /// Re-runs the current search and tries to keep the user on the page they last navigated to.
    /// The session page keys are set only by the navigator handlers and read as 0 before any
    /// navigation.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        string strSearch = GetWhereClause();
        DataSet ds = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);

        dgTarget.DataSource = ds;

        Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int SchMasterPgIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
        int RowCount = Convert.ToInt32(Session["RowCount"]);
        int SchMasterPgCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        int SchMasterPgIndex1 = SchMasterPgCount - 1;
        int Modulas;

        // A zero RowCount would make the modulo divide by zero, so the remainder is forced to 0.
        if (RowCount == 0)
        {
            Modulas = 0;
        }
        else
        {
            Modulas = SessiondsSELECT % RowCount;
        }





        int Pages = Convert.ToInt32(Session["Pages"]);
        // Example with RowCount 10: 7 rows is below one page, so page 0. With 25 rows, a saved
        // page count of 3 and a saved index of 1, index 1 is before the last page (2) and is
        // restored. With 20 rows and a saved index of 2, the remainder is 0 and R is 1. The page
        // stays at 2 only if 20 equals Session["Pages"]; otherwise it moves back to page 1 and
        // saves that.
        if (SessiondsSELECT < RowCount)
        {
            dgTarget.CurrentPageIndex = 0;
            dgTarget.DataBind();
        }
        else if (SchMasterPgIndex < SchMasterPgIndex1)
        {
            dgTarget.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
            dgTarget.DataBind();
        }
        else if (Modulas == 0)
        {
            int R = SchMasterPgIndex - 1;
            if (R < 0)
            {
                dgTarget.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
                dgTarget.DataBind();
            }
            else if (SessiondsSELECT == Pages)
            {
                dgTarget.CurrentPageIndex = SchMasterPgIndex;
                dgTarget.DataBind();
                Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
            }
            else
            {
                dgTarget.CurrentPageIndex = (SchMasterPgIndex - 1);
                dgTarget.DataBind();
                Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
            }

        }
        else
        {
            dgTarget.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
            dgTarget.DataBind();
        }

        if (dgTarget.Items.Count > 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Refreshes the session cache with a further run of the same query.
        Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
        Export.Visible = true;
        Text.Visible = true;

    }

    /// <summary>
    /// Joins the first column of each cached row into an id list, for example "4 , 9", and fetches
    /// matching rows from View_SchemeInfo for a text download.
    /// </summary>
    protected void Text_Click(object sender, EventArgs e)
    {
        DataSet myDS = (DataSet)Session["ds"];
        int iCol = myDS.Tables.Count;
        string myId = "";

        for (int i = 0; i <= myDS.Tables[0].Rows.Count - 1; i++)
        {
            if (myId != "")
                myId = myId + " , ";

            myId = myId + myDS.Tables[0].Rows[i][0].ToString();
        }
        DataSet myDS1 = new DataSet();
        OdbcConnection mycon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        mycon.Open();
        // An empty id list becomes IN (NULL), which matches no rows, so the export holds only its
        // header.
        string myQuery = "Select * from View_SchemeInfo where SchemeId in (" + (myId == "" ? "NULL" : myId) + ")";

        OdbcDataAdapter myDA = new OdbcDataAdapter(myQuery, mycon);

        // A timeout of 0 lets the query run without a time limit.
        myDA.SelectCommand.CommandTimeout = 0;

        myDA.Fill(myDS1);

        mycon.Close();


        string format = "TargetMaster.txt";
        string title = "Scheme Master";
        string src = "text";

        Export exp = new Export();
        // Clearing the response and sending an attachment header makes the browser download
        // TargetMaster.txt instead of rendering the page.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + format);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + src;

        string txt = "";
        txt = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], title, "", "", "", myDS1, true, true);
        Response.Write(txt);
        // Response.End stops page processing after the text is written.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }


    protected void Export_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)Session["ds"];

        Export exp = new Export();
        string strData = "";

        string strFileName = "";
        string serverPath = "";
        // The user name, a timestamp and a GUID together make each file name distinct. MapPath
        // resolves the name relative to the current page's folder.
        strFileName = (string)Session["UserName"] + "_TargetMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "_" + Guid.NewGuid().ToString("N") + ".xls";
        serverPath = Server.MapPath(strFileName);
        // Deletes any existing file first, because AppendText below would otherwise append to it.
        if (System.IO.File.Exists(serverPath))
        {
            System.IO.File.Delete(serverPath);
        }
        StringWriter sw = new
        StringWriter();

        HtmlTextWriter hw = new HtmlTextWriter(sw);
        //Get Heading (PageName)

        strData = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path),1) , (string)Session["TargetMasterCriteria"], "", "", ds, true, true);
             
       
       

        System.IO.StreamWriter w = System.IO.File.AppendText(serverPath);

        w.WriteLine(strData);
        w.Close();
        // Opens the written file by its relative URL in a new window. The script is registered at
        // most once per request under the key "clientScript".
        string Script = "<script language=JavaScript>window.open('" + strFileName + "','TargetMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
        }
        Export.Visible = true;
        Text.Visible = true;
    }

    /// <summary>
    /// CommandArgument must hold the target page index as an int, or the cast throws. After
    /// rebinding, the handler stores the index, the page count and the item count of the shown
    /// page. Pages is page count times items on this page; for example, 3 pages with 10 items shown
    /// gives 30.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgTarget.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
        Session["SchMasterPgCount"] = dgTarget.PageCount;
        Session["OldDataSet"] = dgTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same page bookkeeping as dgRightNav_Command.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgTarget.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
        Session["SchMasterPgCount"] = dgTarget.PageCount;
        Session["OldDataSet"] = dgTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same page bookkeeping as dgRightNav_Command.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgTarget.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SchMasterPgIndex"] = dgTarget.CurrentPageIndex;
        Session["SchMasterPgCount"] = dgTarget.PageCount;
        Session["OldDataSet"] = dgTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Clears the filter inputs and the grid and hides the buttons. Session["ds"] and
    /// Session["TargetMasterCriteria"] keep their values.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtTargetName.Text = "";
        txtAreaID.Text = "";
        txtFromDt.Text = "";
        txtToDt.Text = "";
        ddlDistributionLevel.SelectedIndex = 0;
        ddlTargetOf.SelectedIndex = 0;
        ddlClassification.SelectedIndex = 0;
        ddlUOM.SelectedIndex = 0;
        ddlTargetType.SelectedIndex = 0;
        dgTarget.DataSource = null;
        dgTarget.DataBind();
        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
    }



    /// <summary>
    /// The built-in pager path rebinds from the cache but does not update the session page keys
    /// that btnSelectedRecord_Click reads.
    /// </summary>
    protected void dgTarget_PageIndexChanged(Object source, DataGridPageChangedEventArgs e)
    {
        dgTarget.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }

    /// <summary>
    /// CommandArgument holds the row id. The written script opens TargetDetails.aspx for that id in
    /// a popup named "insert". Response.Write puts the script ahead of the page markup.
    /// </summary>
    protected void dgTarget_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        string strId = (string)e.CommandArgument;
        string url = "TargetDetails.aspx?ID=" + strId;
        string script = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,location=center,height=320,left=50,top=220');" +
            "mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(script);
    }

}
