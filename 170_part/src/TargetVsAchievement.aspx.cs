/*
 * Builds a target-versus-achievement report request. The user moves grouping captions from
 * lstGroup into row and column lists, adds filter pairs and picks a period; btnGenrate_Click then
 * turns these into an exec call to prTargetVsAchievement and stores it with its descriptive texts
 * in Session. State that must survive postbacks lives in Session, mainly the filter table under
 * grpList and the criteria table under dtCra, both created on the first request. Generation calls
 * getRows and getColumns, which look up each caption's Parameter through the shared connection. It
 * then either switches the MultiView to the grid view or, when btnExportExcel_Click sets
 * IsDirectExport and calls it, writes an .xls file and opens it in a new window.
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
using System.Drawing;

public partial class TargetVsAchievement : System.Web.UI.Page
{
    /// <summary>
    /// Control fields for the page markup; each name must match a control ID there for ASP.NET to
    /// wire it up, and the handlers below rely on the index positions of items in rdoTarget,
    /// rdoRowCol and cmbOption.
    /// </summary>
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager2;
    protected Label lblDateMessage;
    protected UpdatePanel UpError;
    protected Label lblSelectControl;
    protected ListBox lstGroup;
    protected Button btnAddRows;
    protected Button btnRemoveRow;
    protected ListBox lstRows;
    protected Button btnRowsUP;
    protected Button btnRowDown;
    protected Button btnAddCol;
    protected Button btnRemoveCol;
    protected ListBox lstColumns;
    protected Button btnColUp;
    protected Button btnColDown;
    protected UpdatePanel uplTVARowCol;
    protected Label lblPeriod;
    protected DropDownList cmbOption;
    protected Label lblNDays;
    protected TextBox txtNDays;
    protected Label lblFrom;
    protected TextBox lblFromDt;
    protected Label lblTo;
    protected TextBox lblToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected UpdatePanel uplTVADate;
    protected Label lblTargetOf;
    protected RadioButtonList rdoTarget;
    protected RadioButtonList rbTargetSelect;
    protected UpdatePanel UpTarget;
    protected Label lblDetailAs;
    protected RadioButtonList rdoRowCol;
    protected Label lblCriteria;
    protected DropDownList ddlCriteria;
    protected Label lblValue;
    protected DropDownList ddlValue;
    protected ListBox lstCriteria;
    protected Button btnAddCriteria;
    protected Button btnRemoveCriteria;
    protected UpdatePanel uplTVACriteria;
    protected Button btnGenrate;
    protected Button btnExportExcel;
    protected Button btnReset;
    protected View View1;
    protected Button btnBack;
    protected View View2;
    protected MultiView mvTrVsAc;
    protected HtmlForm Form1;

    /// <summary>
    /// Receives the group list on the first load and on reset, and the report result when
    /// exporting.
    /// </summary>
    DataSet ds = new DataSet();
    GenClass genObj = new GenClass();
    DataTable dt = new DataTable();
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();
    /// <summary>
    /// Report helper used for month names, date validation and moving items within and between the
    /// list boxes.
    /// </summary>
    Report Move = new Report();
    string strCustomer;
    string strSalesman;
    string strDistributor;
    /// <summary>
    /// Export helper used for error logging and for building the HTML written into the exported
    /// .xls file.
    /// </summary>
    Export exp = new Export();
    string query;
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    OdbcConnection con;
    DataTable dtCr;
    int rowGroupCnt;
    int FirstMonth;
    /// <summary>
    /// Second GenClass instance, used for InsertTimeStamp during generation.
    /// </summary>
    GenClass insertStamp = new GenClass();
    /// <summary>
    /// colGroup and rowGroup accumulate the Parameter values found by getColumns and getRows; as
    /// fields of a page object created per request they start as null on each postback, which those
    /// methods test for.
    /// </summary>
    string colGroup;
    string rowGroup;
    string strLoginId;
    DataSet dtset;
    System.Data.DataTable dataTable;
    DateTime t;
    DateTime t1;
    /// <summary>
    /// Set only by btnExportExcel_Click just before it calls btnGenrate_Click; it starts false on
    /// every request, so a plain Generate click shows the grid instead.
    /// </summary>
    bool IsDirectExport = false;

    private void Page_Load(object sender, EventArgs e)
    {
        // Records the handler and step in Session under ErrorLocation and ErrorPosition; other
        // handlers update ErrorPosition as they pass database calls.
        Session["ErrorLocation"] = "TargetVsAchievement ASPX.CS, Page_Load Event";
        Session["ErrorPosition"] = "Before OdbcConnection";
        // A new, unopened connection is made on every request; getRows, getColumns and the
        // criteria adapter below use it, and OdbcDataAdapter.Fill opens and closes a closed
        // connection by itself.
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        // t keeps today's date for btnReset_Click, which rebuilds the default month range from it;
        // t1 is a scratch value overwritten before each use.
        t = DateTime.Today;
        t1 = new DateTime(t.Year, 1, 1);

        lblDateMessage.Text = "";
        // Everything below runs only on the first request; later postbacks rely on view state for
        // the controls and on the Session entries created here.
        if (Page.IsPostBack != true)
        {
            strCustomer = genObj.getLabelName("PARTY");
            strSalesman = genObj.getLabelName("SALESMAN");
            strDistributor = genObj.getLabelName("DISTRIBUTOR");
            // Drops the last two characters of each configured label to form the radio texts, so a
            // label shorter than two characters throws ArgumentOutOfRangeException. Item order
            // matters elsewhere: index 0 is the customer target, 1 the distributor and 2 the
            // salesman.
            rdoTarget.Items[0].Text = strCustomer.Substring(0, strCustomer.Length - 2);
            rdoTarget.Items[1].Text = strDistributor.Substring(0, strDistributor.Length - 2);
            rdoTarget.Items[2].Text = strSalesman.Substring(0, strSalesman.Length - 2);
            // Item 0 of rbTargetSelect reads as the salesman basis and item 1 as the customer
            // basis; its selected value is sent as the target-as argument whenever the list is
            // visible.
            rbTargetSelect.Items[0].Text = "As " + strSalesman.Substring(0, strSalesman.Length - 2) + "Target";
            rbTargetSelect.Items[1].Text = "As " + strCustomer.Substring(0, strCustomer.Length - 2) + "Target";

            // The default period is the whole current month: t1 becomes day 1, and one month later
            // minus one day gives the last day. For a month of 30 days, From shows day 1 and To
            // shows 30, the value DaysInMonth returns, with the month name from getMonthInWords.
            t1 = new DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = t1.Day.ToString() + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();
            t1 = t1.AddMonths(1);
            t1 = t1.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();

            query = "";
            // Loads every applicable grouping caption; Parameter becomes each list item's value,
            // which the row and column handlers compare against SALESMAN, DISTRIBUTOR, PARTY,
            // CHALAN and VOUCHER.
            query = "SELECT distinct ControlName,Parameter from reportcontrolmaster where Reportcontrolmaster.controlid in ('DISTRIBUTOR','DIVISION','BRAND','MONTH','QUARTER','HALFYEAR','YEAR','SALESMAN','PARTY','ITEM') and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
            DataView dv = new DataView();
            dv = ds.Tables["Category"].DefaultView;
            // Sorts the view by its first column, ControlName, so the group list is alphabetical
            // by caption.
            dv.Sort = ds.Tables["Category"].Columns[0].ToString();
            lstGroup.DataSource = dv;
            lstGroup.DataTextField = "ControlName";
            lstGroup.DataValueField = "Parameter";
            lstGroup.DataBind();
            Session["GroupID"] = dv;

            strLoginId = (string)Session["LoginId"];
            String UserAreaID = (string)Session["UserAreaID"];

            // The filter types offered in ddlCriteria use ControlId as their value;
            // ddlCriteria_SelectedIndexChanged branches on these values to fill ddlValue.
            query = "SELECT distinct ControlName,ControlId from reportcontrolmaster where Reportcontrolmaster.controlid in ('DISTRIBUTOR','DIVISION','BRAND','SALESMAN','PARTY') and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
            daCriteria = new OdbcDataAdapter(query, con);
            dsCriteria = new DataSet();
            daCriteria.Fill(dsCriteria, "myGroup");
            dtCr = dsCriteria.Tables["myGroup"];
            // Kept in Session under dtCra so btnGenrate_Click can read it back on a later
            // postback.
            Session["dtCra"] = dtCr;
            ddlCriteria.DataSource = dsCriteria.Tables["myGroup"];
            ddlCriteria.DataTextField = "ControlName";
            ddlCriteria.DataValueField = "ControlId";
            ddlCriteria.DataBind();
            // Placeholders sit at index 0 of both dropdowns; ddlCriteria_SelectedIndexChanged and
            // btnReset_Click insert the value placeholder again after each rebind.
            ddlCriteria.Items.Insert(0, "Select Filter");
            ddlValue.Items.Insert(0, "Select Value");

            // In-memory filter table: GroupId holds the filter type, Name the display text
            // "Caption:  Value" and ID the key of the chosen value. It starts empty and persists
            // in Session under grpList.
            dtset = new DataSet();
            dataTable = dtset.Tables.Add("GroupList");
            dataTable.Columns.Add("GroupId", typeof(System.String));
            dataTable.Columns.Add("Name", typeof(System.String));
            dataTable.Columns.Add("ID", typeof(System.String));
            // Name is the primary key, so btnRemoveCriteria_Click can find a row by its list box
            // text, and a second row with the same text would raise ConstraintException;
            // btnAddCriteria_Click checks the list first to avoid that.
            System.Data.DataColumn[] PK = new System.Data.DataColumn[1];
            PK[0] = dataTable.Columns[1];
            dataTable.PrimaryKey = PK;

            Session["grpList"] = dataTable;
        }
    }

    /// <summary>
    /// Moves the selected caption from lstGroup into lstRows. A salesman, distributor or party row
    /// group fixes the target to the matching rdoTarget item and disables the other two; any other
    /// caption re-enables all three and leaves the current selection as it was.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        if (lstGroup.SelectedIndex != -1)
        {
            rdoTarget.Items[0].Enabled = true;
            rdoTarget.Items[1].Enabled = true;
            rdoTarget.Items[2].Enabled = true;

            // Salesman rows also reveal rbTargetSelect, whose choice is sent as the target-as
            // argument; the other two branches hide it.
            if (lstGroup.SelectedItem.Value == "SALESMAN")
            {
                rdoTarget.Items[0].Enabled = false;
                rdoTarget.Items[1].Enabled = false;

                rdoTarget.Items[0].Selected = false;
                rdoTarget.Items[1].Selected = false;
                rdoTarget.Items[2].Selected = true;
                rbTargetSelect.Visible = true;
            }
            else if (lstGroup.SelectedItem.Value == "DISTRIBUTOR")
            {
                rdoTarget.Items[0].Enabled = false;
                rdoTarget.Items[2].Enabled = false;

                rdoTarget.Items[0].Selected = false;
                rdoTarget.Items[2].Selected = false;
                rdoTarget.Items[1].Selected = true;
                rbTargetSelect.Visible = false;
            }
            else if (lstGroup.SelectedItem.Value.Contains("PARTY"))
            {
                rdoTarget.Items[1].Enabled = false;
                rdoTarget.Items[2].Enabled = false;

                rdoTarget.Items[1].Selected = false;
                rdoTarget.Items[2].Selected = false;
                rdoTarget.Items[0].Selected = true;
                rbTargetSelect.Visible = false;
            }

            // A fresh ListItem with the same text and value is used for Remove because ListItem
            // equality compares text and value, so it removes the original item from lstGroup.
            ListItem li = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            lstRows.Items.Add(li);
            lstGroup.Items.Remove(li);
        }

    }
    protected void btnAddCol_Click(object sender, EventArgs e)
    {
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem li = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            // Parameters CHALAN and VOUCHER, and any that contain PARTY, may only be row groups;
            // the handler shows a message and leaves both lists unchanged.
            if (lstGroup.SelectedItem.Value == "CHALAN" || lstGroup.SelectedItem.Value == "VOUCHER" || (lstGroup.SelectedItem.Value).Contains("PARTY"))
            {
                lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
                return;
            }
            lstColumns.Items.Add(li);
            lstGroup.Items.Remove(li);
        }
    }
    /// <summary>
    /// Returns the selected row caption to lstGroup and re-sorts lstGroup by caption. Removing a
    /// salesman, distributor or party caption re-enables all three targets but keeps the current
    /// target selection.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            ListItem li = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);

            if(lstRows.SelectedItem.Value== "SALESMAN"|| lstRows.SelectedItem.Value == "DISTRIBUTOR" || lstRows.SelectedItem.Value.Contains("PARTY"))
            {
                rdoTarget.Items[0].Enabled = true;
                rdoTarget.Items[1].Enabled = true;
                rdoTarget.Items[2].Enabled = true;
            }

            lstRows.Items.Remove(li);
            lstGroup.Items.Add(li);

            // Rebuilds lstGroup from its own items so the returned caption lands in alphabetical
            // order. The column names match the DataTextField and DataValueField set on the first
            // load, which the list keeps across postbacks; binding a DataTable goes through its
            // DefaultView, so the Sort applies.
            DataTable Tempdt = new DataTable();
            Tempdt.Columns.Add("ControlName", typeof(System.String));
            Tempdt.Columns.Add("Parameter", typeof(System.String));
            foreach (ListItem li2 in lstGroup.Items)
            {
                Tempdt.Rows.Add(li2.Text.ToString(), li2.Value.ToString());
            }
            Tempdt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = Tempdt;
            lstGroup.DataBind();
        }

    }
    /// <summary>
    /// Mirrors btnRemoveRow_Click for columns, except that the caption is added back before it is
    /// removed and the target options are not touched.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, EventArgs e)
    {
        if (lstColumns.SelectedIndex != -1)
        {
            ListItem li = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstGroup.Items.Add(li);
            lstColumns.Items.Remove(li);
            DataTable Tempdt = new DataTable();
            Tempdt.Columns.Add("ControlName", typeof(System.String));
            Tempdt.Columns.Add("Parameter", typeof(System.String));
            foreach (ListItem li2 in lstGroup.Items)
            {
                Tempdt.Rows.Add(li2.Text.ToString(), li2.Value.ToString());
            }
            Tempdt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = Tempdt;
            lstGroup.DataBind();
        }

    }
    /// <summary>
    /// Validates the layout and dates, turns the filter table into a SQL condition, builds the
    /// prTargetVsAchievement exec string and stores it with its descriptive texts in Session.
    /// Afterwards it either shows the grid view or, when IsDirectExport is set, runs the command
    /// and writes an .xls file. Only OdbcException is caught and logged; other exceptions
    /// propagate.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {

        int row = 0;
        int col = 0;

        try
        {
            // Counts the items in both lists; generation needs at least one row group and one
            // column group, otherwise the message at the end is shown.
            foreach (ListItem li in lstRows.Items)
            {
                String li1 = li.Text;
                row++;
            }
            foreach (ListItem li in lstColumns.Items)
            {
                String li1 = li.Text;
                col++;
            }
            if (row > 0 && col > 0)
            {
                string strWhere = "";
                string strWhere1 = "";

                // Period options 4 (last N days) and 7 (custom range) add the explicit dates to
                // the report title through Session wClause; the other options add nothing.
                if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 7)
                {
                    strWhere1 = "FOR THE PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
                }
                else
                {
                    strWhere1 = "";
                }

                string strSuppID = "";
                string strWhereStr = "";
                // Both tables come from Session, so the first request's Page_Load must have run in
                // this session. The filter table may be empty, which leaves every ID list empty
                // and the combined condition blank.
                dataTable = (DataTable)Session["grpList"];

                dtCr = (DataTable)Session["dtCra"];
                string BrandString = "", DivString = "", StateString = "", distString = "", custString = "", salesString = "";
                string strDispRows = "", strDispCols = "", strTestRows = "";
                string strTargetAsSelect = "0";
                string strBrandNames = "", strBranchName = "", strDivisionNames = "", strDistributorNames = "", strUserNames = "", strCustomerNames = "";

                string strGrpIds = ""; string strGrpNames = "";
                string strSchemetypeNames = "";
                string strAreaIds = "";

                string strBranchIds = "";

                string strsupplierIds = "";
                string strDistIds = "", strCustIds = "", strSalesIds = "";
                // All filter rows, sorted by type and then by display text. The loop below reads
                // columns by position: 0 is GroupId, 1 is Name and 2 is ID.
                System.Data.DataRow[] dr = dataTable.Select(null, "GroupId ASC,Name ASC");
                dtCr.Select();
                // Stops generation when filters exist and the filter type currently chosen in
                // ddlCriteria belongs to a different target than the selected one; the check looks
                // at the dropdown's current value, not at the rows already in lstCriteria.
                if (rdoTarget.SelectedValue == "CUSTOMER")
                {
                    if (ddlCriteria.SelectedValue == "SALESMAN" || ddlCriteria.SelectedValue == "DISTRIBUTOR")
                    {
                        if (lstCriteria.Items.Count > 0)
                        {
                            lblDateMessage.Text = "Select Criteria As " + rdoTarget.SelectedItem.Text + " Target Of " + rdoTarget.SelectedItem.Text;
                            return;
                        }
                    }
                }
                if (rdoTarget.SelectedValue == "DISTRIBUTOR")
                {
                    if (ddlCriteria.SelectedValue == "CUSTOMER" || ddlCriteria.SelectedValue == "SALESMAN")
                    {
                        if (lstCriteria.Items.Count > 0)
                        {
                            lblDateMessage.Text = "Select Criteria As " + rdoTarget.SelectedItem.Text + " Target Of " + rdoTarget.SelectedItem.Text;
                            return;
                        }
                    }
                }
                if (rdoTarget.SelectedValue == "SALESMAN")
                {
                    if (ddlCriteria.SelectedValue == "DISTRIBUTOR" || ddlCriteria.SelectedValue == "CUSTOMER")
                    {
                        if (lstCriteria.Items.Count > 0)
                        {
                            lblDateMessage.Text = "Select Criteria As " + rdoTarget.SelectedItem.Text + " Target Of " + rdoTarget.SelectedItem.Text;
                            return;
                        }
                    }
                }

                // Sorts each filter row into per-type strings: the ID goes quoted into an ID list
                // and the display text into a name list. Two brand rows with IDs 5 and 9 give
                // BrandString "5", "9" followed by a trailing comma and space, which the clause
                // builders below cut off.
                for (int i = 0; i <= dr.GetUpperBound(0); i++)
                {

                    if (dr[i][0].ToString() == "BRAND")
                    {
                        BrandString = BrandString + "\"" + dr[i][2].ToString() + "\", ";
                        // IndexOf returns -1 on the empty string, so the type tag is appended for
                        // the first row; once the tag sits at position 0 it is not appended again.
                        int foundAt = strDispRows.IndexOf("\"BRAND\"");
                        if (foundAt != 0)
                        {
                            strDispRows = strDispRows + "\"" + dr[i][0].ToString() + "\", ";
                        }
                        // While the accumulated names do not start with the prefix, each name is
                        // appended as it is; once they do, the prefix is stripped from later
                        // names.
                        int iBool = strBrandNames.IndexOf("BRAND: ");
                        if (iBool != 0)
                        {
                            strBrandNames = strBrandNames + dr[i][1].ToString() + ", ";
                        }
                        else
                        {
                            strBrandNames = strBrandNames + dr[i][1].ToString().Replace("BRAND: ", "") + ", ";
                        }
                    }
                    if (dr[i][0].ToString() == "BRANCH")
                    {
                        strBranchIds = strBranchIds + "\"" + dr[i][2].ToString() + "\", ";
                        int foundAt = strTestRows.IndexOf("BRANCH");
                        if (foundAt != 0)
                        {
                            strTestRows = strTestRows + "\"" + dr[i][0].ToString() + "\", ";
                        }
                        int iBool = strBranchName.IndexOf("BRANCH: ");
                        if (iBool != 0)
                        {
                            strBranchName = strBranchName + dr[i][1].ToString() + ", ";
                        }
                        else
                        {
                            strBranchName = strBranchName + dr[i][1].ToString().Replace("BRANCH: ", "") + ", ";
                        }
                    }
                    if (dr[i][0].ToString() == "DIVISION")
                    {
                        DivString = DivString + "\"" + dr[i][2].ToString() + "\", ";
                        int iBool = strDivisionNames.IndexOf("DIVISION: ");
                        if (iBool != 0)
                        {
                            strDivisionNames = strDivisionNames + dr[i][1].ToString() + ", ";
                        }
                        else
                        {
                            strDivisionNames = strDivisionNames + dr[i][1].ToString().Replace("DIVISION: ", "") + ", ";
                        }
                    }
                    if (dr[i][0].ToString() == "DISTRIBUTOR")
                    {
                        distString = distString + "\"" + dr[i][2].ToString() + "\", ";
                        int foundAt = strDispCols.IndexOf("DISTRIBUTOR");
                        if (foundAt != 0)
                        {
                            strDispCols = strDispCols + "\"" + dr[i][0].ToString() + "\", ";
                        }
                        int iBool = strDistributorNames.IndexOf("DISTRIBUTOR: ");
                        if (iBool != 0)
                        {
                            strDistributorNames = strDistributorNames + dr[i][1].ToString() + ", ";
                        }
                        else
                        {
                            strDistributorNames = strDistributorNames + dr[i][1].ToString().Replace("DISTRIBUTOR: ", "") + ", ";
                        }
                    }
                    if (dr[i][0].ToString() == "PARTY")
                    {
                        custString = custString + "\"" + dr[i][2].ToString() + "\", ";
                        int foundAt = strDispCols.IndexOf("CUSTOMER");
                        if (foundAt != 0)
                        {
                            strDispCols = strDispCols + "\"" + dr[i][0].ToString() + "\", ";
                        }
                        int iBool = strCustomerNames.IndexOf("CUSTOMER: ");
                        if (iBool != 0)
                        {
                            strCustomerNames = strCustomerNames + dr[i][1].ToString() + ", ";
                        }
                        else
                        {
                            strCustomerNames = strCustomerNames + dr[i][1].ToString().Replace("CUSTOMER: ", "") + ", ";
                        }
                    }
                    if (dr[i][0].ToString() == "SALESMAN")
                    {
                        salesString = salesString + "\"" + dr[i][2].ToString() + "\", ";
                        int foundAt = strDispCols.IndexOf("SALESMAN");
                        if (foundAt != 0)
                        {
                            strDispCols = strDispCols + "\"" + dr[i][0].ToString() + "\", ";
                        }
                        int iBool = strUserNames.IndexOf("SALESMAN: ");
                        if (iBool != 0)
                        {
                            strUserNames = strUserNames + dr[i][1].ToString() + ", ";
                        }
                        else
                        {
                            strUserNames = strUserNames + dr[i][1].ToString().Replace("SALESMAN: ", "") + ", ";
                        }
                    }
                }
                // Each non-empty list becomes an IN condition after dropping its last two
                // characters, the trailing comma and space.
                if (distString != "")
                {

                    strDistIds = " pdistributor.DistributorID in (" + distString.Substring(0, distString.ToString().Length - 2) + ")";

                }
                if (custString != "")
                {

                    strCustIds = " pcustomer.CustomerID in (" + custString.Substring(0, custString.ToString().Length - 2) + ")";
                }
                if (strBranchIds != "")
                {

                    strBranchIds = " pcustomer.branchid in (" + strBranchIds.Substring(0, strBranchIds.ToString().Length - 2) + ") ";

                }
                if (strsupplierIds != "")
                {
                    strsupplierIds = " and SupplierId in (select ID from SUPPLIERMASTER where Userid in (" + strsupplierIds.Substring(0, strsupplierIds.ToString().Length - 2) + "))";
                }
                // Salesman filters cover each chosen user's whole subordinate tree. A salesString
                // of "7", "12" plus a trailing space splits on commas into three pieces, the last
                // one blank, so the loop runs twice and builds two fnGetUserChildren tests joined
                // by or; Substring then drops the final " or " and the closing parenthesis ends
                // the subquery.
                if (salesString != "")
                {
                    //***To Find Full Team Hierarchical Line
                    string[] Salestr = salesString.Split(',');
                    strSalesIds = " PCustomer.CustomerId in (select CustomerId from CustomerDivisionSalesman where ";
                    for (int i = 0; i < Salestr.Length - 1; i++)
                    {
                        strSalesIds = strSalesIds + " UserId in (select USERCODE from fnGetUserChildren(" + Salestr[i].ToString() + ")) or ";
                    }
                    strSalesIds = strSalesIds.Substring(0, strSalesIds.Length - 4) + ")";
                }

                strSuppID = " and SupplierId in (select SupplierId from SupplierDetails Where ";

                // When both division and brand filters exist, only the brand list is used; with
                // division 3 and brand 5 the condition becomes pitem.brandid in ("5").
                if (DivString != "")
                {
                    if (BrandString != "")
                    {
                        strGrpIds = " pitem.brandid in (" + BrandString.Substring(0, BrandString.ToString().Length - 2) + ")";
                    }

                    else

                    {
                        strGrpIds = " pitem.divisionid in (" + DivString.Substring(0, DivString.ToString().Length - 2) + ")";
                    }
                }
                else if (BrandString != "")
                {
                    strGrpIds = " pitem.brandid in (" + BrandString.Substring(0, BrandString.ToString().Length - 2) + ")";
                }
                if (StateString != "")
                {
                    strGrpNames = " SupplierDetails.GroupId in (" + StateString.Substring(0, StateString.ToString().Length - 2) + ") and SupplierDetails.SubGroupId in (" + strSchemetypeNames.Substring(0, strSchemetypeNames.ToString().Length - 2) + "))";

                    strSuppID = strSuppID + strGrpNames;
                }
                else
                {
                    strSuppID = "";
                }

                // Chains the pieces with " and " in a fixed order: area, distributor, branch,
                // supplier, item group, salesman, customer. Each step either starts the condition
                // with its piece or appends it, so empty pieces leave no dangling "and". With only
                // distributor and customer filters, the result is the distributor IN test, " and
                // ", then the customer IN test.
                string strIdCriteria;
                strIdCriteria = strAreaIds;
                if (strIdCriteria == "")
                {
                    strIdCriteria = strDistIds;
                }
                else
                {
                    if (strDistIds != "")
                    {
                        strIdCriteria = strIdCriteria + " and " + strDistIds;
                    }
                }
                if (strIdCriteria == "")
                {
                    strIdCriteria = strBranchIds;
                }
                else
                {
                    if (strBranchIds != "")
                    {
                        strIdCriteria = strIdCriteria + " and " + strBranchIds;
                    }
                }
                if (strIdCriteria == "")
                {
                    strIdCriteria = strSuppID;
                }
                else
                {
                    if (strSuppID != "")
                    {
                        strIdCriteria = strIdCriteria + " and " + strSuppID;
                    }
                }

                if (strIdCriteria == "")
                {
                    strIdCriteria = strGrpIds;
                }
                else
                {
                    if (strGrpIds != "")
                    {
                        strIdCriteria = strIdCriteria + " and " + strGrpIds;
                    }
                }
                if (strIdCriteria == "")
                {
                    strIdCriteria = strSalesIds;
                }
                else
                {
                    if (strSalesIds != "")
                    {
                        strIdCriteria = strIdCriteria + " and " + strSalesIds;
                    }
                }
                if (strIdCriteria == "")
                {
                    strIdCriteria = strCustIds;
                }
                else
                {
                    if (strCustIds != "")
                    {
                        strIdCriteria = strIdCriteria + " and " + strCustIds;
                    }
                }
                // Both helpers query ReportControlMaster and set the rowGroup and colGroup fields;
                // they also store the captions in Session GetRows and GetCols, which the heading
                // below reads.
                string strRows = getRows();
                string strCols = getColumns();

                bool iDate = true;
                bool iDate1 = true;

                // Chooses the format by length: a two-digit day with a three-letter month and a
                // four-digit year is 2+1+3+1+4 = 11 characters and uses dd-MMM-yyyy; 10 characters
                // means a one-digit day and d-MMM-yyyy.
                if (lblFromDt.Text.Length == 11)
                {
                    iDate = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                }
                else
                {
                    iDate = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                }
                if (lblToDt.Text.Length == 11)
                {
                    iDate1 = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                }
                else
                {
                    iDate1 = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                }
                if (!(iDate == false || iDate1 == false))
                {
                    // The combined filter, with a leading space, is stored for this run under
                    // fvWhere and inside the selection text.
                    string strWhere2 = " " + strIdCriteria;
                    string strControlHead = "";
                    // Heading text: the row captions followed by "WISE ", then the column captions
                    // followed by "WISE " again; any comma inside the accumulated text is also
                    // turned into "WISE ".
                    if (strRows != "")
                    {
                        strControlHead = (string)Session["GetRows"];
                        strControlHead = strControlHead.Replace(",", "WISE ");
                        strControlHead = strControlHead + "WISE ";
                    }
                    if (strCols != "")
                    {
                        strControlHead = strControlHead + (string)Session["GetCols"];
                        strControlHead = strControlHead.Replace(",", "WISE ");
                        strControlHead = strControlHead + "WISE ";
                    }
                    // strTargetAsSelect stays "0" unless rbTargetSelect is visible, which happens
                    // for the salesman target.
                    if (rbTargetSelect.Visible)
                    {
                        strTargetAsSelect = rbTargetSelect.SelectedValue.ToString();
                    }
                    // Builds a per-run key from the user id and the current time to the second, in
                    // 12-hour form; this local named query hides the field of the same name for
                    // the rest of the block. Two runs by one user within the same second get the
                    // same key and overwrite each other's key-suffixed Session entries.
                    DateTime Thistime = System.DateTime.Now;
                    Thistime = DateTime.Parse(Thistime.ToString());
                    string MyTempTime = Convert.ToString(Thistime.ToString("yyyyMMMddhhmmss"));
                    string query = (string)Session["UserId"] + MyTempTime;

                    // The exec string below carries the key but not the filter text, so the filter
                    // reaches the database only through this call.
                    insertStamp.InsertTimeStamp(ConfigurationSettings.AppSettings["ConnectionString"], query, strIdCriteria);
                    strWhere = strBrandNames + " " + strBranchName + " " + strDivisionNames + " " + strDistributorNames + strUserNames + strCustomerNames;

                    strWhereStr = "TARGET OF : " + rdoTarget.SelectedItem.Text;

                    if (rdoTarget.SelectedValue == "SALESMAN")
                    {
                        strWhereStr = strWhereStr + " " + rbTargetSelect.SelectedItem.Text;
                    }

                    strWhereStr = strWhereStr + " DETAILS AS : " + rdoRowCol.SelectedItem.Value == null ? strWhereStr : strWhereStr + " DETAILS AS : " + rdoRowCol.SelectedItem.Text;

                    // Arguments in order: row parameters, column parameters, run key, from date,
                    // to date, the rdoRowCol value unquoted as a number, target, target-as, user
                    // id and area id. Quotes in the key and in the session ids are doubled for the
                    // SQL literals.
                    string strCmd = "exec prTargetVsAchievement '" + strRows + "', '" + strCols + "', '" + query.Replace("'", "''") + "', '" + lblFromDt.Text + "', '" + lblToDt.Text + "'," + rdoRowCol.SelectedItem.Value + ",'" + rdoTarget.SelectedValue.ToString() + "','" + strTargetAsSelect + "','" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','" + Convert.ToString(Session["UserAreaID"]).Replace("'", "''") + "'";


                    // The report description goes into Session. Entries whose key ends in the run
                    // key belong to this run; the others are overwritten by the next generation in
                    // the same session.
                    Session["ReportTitle"] = "Target Vs Achievement";

                    Session["wClause"] = strWhere1;
                    Session["ControlHead"] = strControlHead;
                    Session["strSql"] = strCmd;
                    Session["Criteria"] = strWhere.Trim();
                    Session["Top"] = "";
                    Session["hClause"] = "";
                    Session["sort"] = "";
                    Session["ControlId" + query] = "505";
                    Session["ProcedureName"] = "prTargetVsAchievement";
                    Session["rptWC"] = strWhereStr;
                    Session["fvWhere" + query] = strWhere2;
                    Session["fvrowGrp" + query] = strRows;
                    Session["fvcolGrp" + query] = strCols;
                    Session["fvOrderby" + query] = "";
                    Session["fvHClause" + query] = "";
                    Session["fvData" + query] = "";
                    Session["fvInvTp" + query] = "";
                    Session["selection" + query] = "ROW:" + strRows + " COL:" + strCols + " WHERE:" + strWhere2 + " FRDT:" + lblFromDt.Text + " TODT:" + lblToDt.Text + " ROWCOL:" + rdoRowCol.SelectedItem.Value + " TARGETON:" + rdoTarget.SelectedItem.Text + " TARGETASPER:" + strTargetAsSelect + " USERID:" + (string)Session["UserId"] + " AREAID:" + (string)Session["UserAreaID"];
                    Session["frurl"] = query;
                    // Stores the row group count plus one: two row parameters such as A,B give 3,
                    // and an empty row string still splits into one piece and gives 2.
                    string[] rowGrpCount = strRows.Split(',');

                    int iNoOfTags = rowGrpCount.Length;
                    Session["rowGroupCnt"] = iNoOfTags + 1;
                    // if true, exports directly to excel, else shows the grid view
                    if (IsDirectExport)
                    {
                        // Runs the exec string directly and passes the result to
                        // RemoveUnwantedCharacterInReports before it is exported.
                        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strCmd);
                        genObj.RemoveUnwantedCharacterInReports(ConfigurationSettings.AppSettings["ConnectionString"], ds);

                        string cUserName = (string)Session["UserName"];
                        string cFileName2 = "_TargetVsAchivement_";
                        Thistime = System.DateTime.Now;
                        Thistime = DateTime.Parse(Thistime.ToString());
                        MyTempTime = Convert.ToString(Thistime.ToString("yyyyMMMddhhmmss"));
                        // The file name is the user name, a fixed report tag and a fresh
                        // timestamp, resolved by Server.MapPath relative to the page's folder; an
                        // existing file of that name is deleted so that AppendText starts a new
                        // one.
                        string TxtPackingFileName = cUserName + cFileName2 + MyTempTime;
                        string strHtml;

                        string WriteFilePath = string.Empty;
                        string MyInnerFile = TxtPackingFileName + ".xls";
                        WriteFilePath = Server.MapPath(MyInnerFile);

                        if (File.Exists(WriteFilePath))
                        {
                            File.Delete(WriteFilePath);
                        }
                        StringWriter stw = new StringWriter();
                        HtmlTextWriter htextw = new HtmlTextWriter(stw);
                        // Builds the workbook HTML from the company name, the title plus period
                        // text, the heading and the criteria stored above.
                        strHtml = exp.Export_Master_Excel((string)Session["CompName"], (string)Session["ReportTitle"] + " " + (string)Session["wClause"], (string)Session["ControlHead"], "", (string)Session["Criteria"], ds, true, true);

                        StreamWriter myFile = File.AppendText(WriteFilePath);
                        myFile.WriteLine(strHtml);
                        myFile.Close();
                        // Session IsExcel must be present and hold a boolean string; a missing
                        // entry throws NullReferenceException, which the OdbcException handler
                        // does not catch.
                        bool IsExcelAllowed = Convert.ToBoolean(Session["IsExcel"].ToString());
                        if (IsExcelAllowed)
                        {
                            genObj.SaveAsExcel(WriteFilePath);
                        }

                        string strScript;
                        //******window open to screen page******
                        strScript = "<script language=JavaScript>window.open('" + MyInnerFile + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        {
                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                        }
                    }
                    else
                    {
                        // Switching to the second view raises ActiveViewChanged, whose handler
                        // registers the seturl script.
                        mvTrVsAc.ActiveViewIndex = 1;
                    }
                }
                else
                    lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
            }
            else
                lblDateMessage.Text = "Please add single entry in Rows & Columns Listbox.";
        }
        catch (OdbcException Oe)
        {
            exp.WriteToLog("TargetVsAchievement.aspx.cs :btnGenrate_Click()", Oe.ToString());
        }
    }
    /// <summary>
    /// Looks up each row caption's Parameter with a positional ODBC parameter, since ODBC matches ?
    /// by position and ignores the @ name, and appends it with a comma to rowGroup; the captions
    /// are collected with leading spaces for the heading. CUSTOMERID is then dropped and the final
    /// comma cut, so finding A and then B gives A,B. With no matches rowGroup stays null and
    /// becomes empty.
    /// </summary>
    private string getRows()
    {

        try
        {
            con.Open();
            string strRowGroup = "";
            foreach (ListItem li in lstRows.Items)
            {
                if ((lstRows.Items.IndexOf(li) >= 0) && (lstRows.Items.IndexOf(li) <= lstRows.Items.Count))
                {
                    strRowGroup = strRowGroup + " " + li.Text;
                    string strQry = "select Parameter from ReportControlMaster where ControlName = ?";
                    OdbcCommand cmd = new OdbcCommand(strQry, con);
                    cmd.Parameters.AddWithValue("@ControlName", li.Text);
                    OdbcDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        rowGroup = rowGroup + dr["Parameter"].ToString() + ",";
                    }
                    dr.Close();
                }
            }
            Session["GetRows"] = strRowGroup;
            con.Close();

            if (rowGroup == null)
            {
                rowGroup = "";
            }
            else
            {
                if (rowGroup.Contains("CUSTOMERID,"))
                {
                    rowGroup = rowGroup.Replace("CUSTOMERID,", "");
                }
                rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
            }
        }
        catch (OdbcException Oe)
        {
            exp.WriteToLog("TargetVsAchievement.aspx.cs :Page_Load()", Oe.ToString());
        }
        finally
        {
            // Closes the shared connection even when the lookup throws, so the next helper can
            // open it again.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return rowGroup;
    }

    /// <summary>
    /// Performs the same lookup for column captions, except that DISTRIBUTOR, ITEM and BRAND get
    /// ALIAS appended, so DISTRIBUTOR becomes DISTRIBUTORALIAS in the column list; CUSTOMERID is
    /// not removed here.
    /// </summary>
    private string getColumns()
    {

        try
        {
            con.Open();
            string strColumnGroup = "";
            foreach (ListItem li in lstColumns.Items)
            {
                if ((lstColumns.Items.IndexOf(li) >= 0) && (lstColumns.Items.IndexOf(li) <= lstColumns.Items.Count))
                {
                    strColumnGroup = strColumnGroup + " " + li.Text;
                    string strQry = "select Parameter from ReportControlMaster where ControlName = ?";
                    OdbcCommand cmd = new OdbcCommand(strQry, con);
                    cmd.Parameters.AddWithValue("@ControlName", li.Text);
                    OdbcDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        if (dr["Parameter"].ToString() == "DISTRIBUTOR" || dr["Parameter"].ToString() == "ITEM" || dr["Parameter"].ToString() == "BRAND")
                        {
                            colGroup = colGroup + dr["Parameter"].ToString() + "ALIAS,";
                        }
                        else
                        {
                            colGroup = colGroup + dr["Parameter"].ToString() + ",";
                        }
                    }
                }
            }
            Session["GetCols"] = strColumnGroup;
            con.Close();
            if (colGroup == null)
            {
                colGroup = "";
            }
            else
            {
                colGroup = colGroup.Substring(0, colGroup.Length - 1);
            }
        }
        catch (OdbcException Oe)
        {
            exp.WriteToLog("TargetVsAchievement.aspx.cs :Page_Load()", Oe.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return colGroup;
    }
    /// <summary>
    /// Adds "Caption:  Value", with two spaces after the colon, to lstCriteria and a matching row
    /// to the Session filter table; it skips a pair already listed and a value still at its
    /// placeholder. Because the list text equals the row's Name key, the two stay in step and no
    /// duplicate-key error occurs.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")
        {
            lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
            dataTable = (DataTable)Session["grpList"];
            DataRow dr = dataTable.NewRow();
            // These column names differ in case from GroupId and ID; a DataRow lookup by name
            // falls back to a case-insensitive match, so they resolve to those columns.
            dr["GroupID"] = ddlCriteria.SelectedValue.ToString();
            dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
            dr["id"] = ddlValue.SelectedValue.ToString();
            dataTable.Rows.Add(dr);
            Session["grpList"] = dataTable;
        }
    }
    /// <summary>
    /// Finds the filter row by the selected list text through the Name primary key, removes it, and
    /// then removes the list item with that text, keeping the table and the list aligned.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {

        if (lstCriteria.SelectedIndex != -1)
        {

            dataTable = (DataTable)Session["grpList"];
            DataRow dr = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            dataTable.Rows.Remove(dr);
            Session["grpList"] = dataTable;
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }
    /// <summary>
    /// Refills ddlValue for the chosen filter type. Distributors, salesmen and parties are limited
    /// to those reachable from the logged-in user; item and customer attributes are read as
    /// distinct values from PITEM or PCUSTOMER. Each result needs Name and Id columns for the bind
    /// at the end, and the placeholder is inserted again at index 0.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        string cName = ddlCriteria.SelectedItem.Text;
        string strQry = "";
        string strRestrict = "";
        if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR")
        {
            // Selects distributors whose area lies under any area mapped to the user: an
            // AreaParentId passes the LIKE test when it contains the mapped area id as a
            // substring.
            strQry = "SELECT DISTRIBUTORID AS ID,DISTRIBUTOR AS NAME FROM PDISTRIBUTOR WHERE AREAID IN" +
                 "(SELECT AREAID FROM AREAPARENTLIST,(select userareaid from UserAreaMapping where " +
                 "UserId ='" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "') as usermultiarea where AreaParentId like" +
                 "  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR";
            ddlValue.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
        }
        else if (ddlCriteria.SelectedValue.ToString() == "SALESMAN")
        {
            // Users of type "2" within the login's subordinate tree from fnGetUserChildren,
            // ordered by name.
            strQry = "SELECT id,name FROM usermaster WHERE type='2' AND id IN(SELECT usercode FROM fnGetUserChildren ('" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "')) ORDER BY name";
            ddlValue.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
        }
        else if (ddlCriteria.SelectedValue.ToString() == "PARTY")
        {
            // Active customers returned by fnGetCustomersOnly for the login; the display name
            // joins party, area, licence type and licence number.
            strQry = "SELECT party+' - '+area+' - '+licencetype+' '+licenceno as Name , customerid as id FROM" +
            " pcustomer,(select distinct customerid as CustId from fnGetCustomersOnly('" +
           Convert.ToString(Session["LoginId"]).Replace("'", "''") + "')) as Customers where customerId = CustId" +
            " and pcustomer.isactive='1' ORDER BY name";
            ddlValue.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
                "", strQry);
        }
        else
        {
            string iName = ddlCriteria.SelectedValue.ToString();

            // For item attributes the filter id names both columns, so BRAND reads BRANDID AS ID
            // and BRAND AS NAME. Session ItemClassificationCriteria must exist; when it is
            // non-empty, its double quotes become single quotes and it restricts the PITEM rows.
            if ((iName == "FLAVOUR") || (iName == "ITEMGROUP") || (iName == "BRAND") || (iName == "ITEMTYPE") || (iName == "ITEMCLASS") || (iName == "ITEMSIZE") || (iName == "DIVISION"))
            {
                Session["ErrorPosition"] = "Before Selecting from PITEM";
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    strRestrict = "";
                }
                else
                {
                    strRestrict = " WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";
                }

                strQry = "SELECT DISTINCT " + iName + "ID AS ID," + iName + " AS NAME FROM PITEM " + strRestrict + " order by " + iName;
                ddlValue.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
                Session["ErrorPosition"] = "After Selecting from PITEM";
            }
            // Customer attributes use the same naming rule on PCUSTOMER, limited to the customers
            // visible to the login.
            if ((iName == "CUSTOMERCLASS") || (iName == "CUSTOMERGROUP") || (iName == "LICENCETYPE") || (iName == "OCTROIZONE") || (iName == "BRANCH"))
            {
                Session["ErrorPosition"] = "Before Selecting from PCUSTOMER";
                strQry = "SELECT DISTINCT " + iName + "ID AS ID," + iName + " AS NAME FROM PCUSTOMER inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by " + iName;
                ddlValue.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
                Session["ErrorPosition"] = "After Selecting from PCUSTOMER";
            }
        }
        // Field lookup during binding ignores case, so columns named ID, id or Id all bind as the
        // value.
        ddlValue.DataTextField = "Name";
        ddlValue.DataValueField = "Id";
        ddlValue.DataBind();
        ddlValue.Items.Insert(0, "Select Value");
    }
    /// <summary>
    /// To display RadioButtonList as Per Targetting
    /// If Selected Value is Equal To Salesman,
    /// It will display As Salesman and As Customer
    /// </summary>
    protected void rdoTarget_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rdoTarget.SelectedValue == "SALESMAN")
        {
            this.rbTargetSelect.Visible = true;
            return;
        }
        this.rbTargetSelect.Visible = false;
    }
    /// <summary>
    /// Counts the items of lstRows, storing the result in rowGroupCnt as well as returning it.
    /// </summary>
    protected int getRowsCount()
    {
        rowGroupCnt = 0;
        foreach (ListItem li in lstRows.Items)
        {
            if ((lstRows.Items.IndexOf(li) >= 0) && (lstRows.Items.IndexOf(li) <= lstRows.Items.Count))
            {
                rowGroupCnt++;
            }
        }
        return rowGroupCnt;
    }
    /// <summary>
    /// The reorder flag is true for the Up handlers and false for the Down handlers.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, true);
    }
    protected void btnColUp_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumns, true);
    }
    protected void btnColDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumns, false);
    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, false);
    }

    /// <summary>
    /// The two transfer handlers pass lstColumns and lstRows to moveListData in opposite order.
    /// </summary>
    protected void btnColToRow_Click(object sender, EventArgs e)
    {
        Move.moveListData(lstColumns, lstRows);
    }

    protected void btnRowToCol_Click(object sender, EventArgs e)
    {
        Move.moveListData(lstRows, lstColumns);
    }
    /// <summary>
    /// Returns the form to its first-load state: clears selections, the three lists and the rows of
    /// the Session filter table, resets the period to the current month, selects the first target
    /// and the second detail option, and rebinds lstGroup.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lstGroup.SelectedIndex = -1;

        ddlCriteria.SelectedIndex = -1;

        ddlValue.DataSource = null;
        ddlValue.DataBind();
        ddlValue.Items.Clear();
        ddlValue.Items.Insert(0, "Select Value");

        lstRows.Items.Clear();
        lstColumns.Items.Clear();
        lstCriteria.Items.Clear();
        ((DataTable)Session["grpList"]).Rows.Clear();
        lblFromDt.Text = "";
        lblToDt.Text = "";
        txtNDays.Text = "";

        rdoTarget.SelectedIndex = 0;
        rdoRowCol.SelectedIndex = 1;

        // Builds the same current-month range as the first load, from t, which Page_Load sets on
        // every request.
        t1 = new DateTime(t.Year, t.Month, 1);
        lblFromDt.Text = t1.Day.ToString() + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();
        t1 = t1.AddMonths(1);
        t1 = t1.AddDays(-1);
        lblToDt.Text = System.DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();

        // This list query omits ITEM, which the first load includes, so ITEM is not offered again
        // after a reset.
        query = "SELECT distinct ControlName,Parameter from reportcontrolmaster where Reportcontrolmaster.controlid in ('DISTRIBUTOR','DIVISION','BRAND','MONTH','QUARTER','HALFYEAR','YEAR','SALESMAN','PARTY') and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
        DataView dv = new DataView();
        dv = ds.Tables["Category"].DefaultView;
        dv.Sort = ds.Tables["Category"].Columns[0].ToString();
        lstGroup.DataSource = dv;
        lstGroup.DataTextField = "ControlName";
        lstGroup.DataValueField = "Parameter";
        lstGroup.DataBind();
    }
    /// <summary>
    /// Fills the From and To boxes for the chosen period option, using FIRSTMONTH from settings as
    /// the fiscal year's first month; int.Parse throws when that setting is not a whole number. The
    /// options are: 0 current month, 1 fiscal year to date, 2 previous month, 3 previous fiscal
    /// year, 4 last N days, 5 this week, 6 previous week, 7 editable custom range.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {

        FirstMonth = int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='FIRSTMONTH'"));
        Session["ErrorPosition"] = "After ExecuteNonQuery";
        Report Move = new Report();
        DateTime dt0 = System.DateTime.Today;
        DateTime dt1;
        lblNDays.Visible = false;
        txtNDays.Visible = false;

        if (cmbOption.SelectedIndex == 0)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt1 = new DateTime(dt0.Year, dt0.Month, 1);
            lblFromDt.Text = dt1.Day.ToString() + "-" + Move.getMonthInWords(dt1.Month) + "-" + dt1.Year.ToString();
            dt1 = dt1.AddMonths(1);
            dt1 = dt1.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(dt1.Year, dt1.Month) + "-" + Move.getMonthInWords(dt1.Month) + "-" + dt1.Year.ToString();
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 1)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt1 = System.DateTime.Today;
            // If this month comes before the first fiscal month, the fiscal year began last
            // calendar year: FirstMonth 4 in month 2 gives From 01 of month 4 of year minus one,
            // and To is today.
            if (dt1.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + (dt1.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + dt1.Year;
            }
            lblToDt.Text = dt1.Day + "-" + Move.getMonthInWords(dt1.Month) + "-" + dt1.Year;
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 2)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt1 = new DateTime(dt0.Year, dt0.Month, 1);
            // Previous month, with January wrapping to December of last year. dt1 moves to the
            // last day of this month, which keeps its month and year, so in month 3 To becomes
            // DaysInMonth(year, 2), either 28 or 29.
            lblFromDt.Text = dt1.Day + "-" + Move.getMonthInWords((dt1.Month == 1 ? 12 : dt1.Month - 1)) + "-" + (dt1.Month != 1 ? Convert.ToString(dt1.Year) : Convert.ToString(dt1.Year - 1));
            dt1 = dt1.AddMonths(1);
            dt1 = dt1.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(dt1.Year, (dt1.Month == 1 ? 12 : dt1.Month - 1)) + "-" + Move.getMonthInWords((dt1.Month == 1 ? 12 : dt1.Month - 1)) + "-" + (dt1.Month == 1 ? Convert.ToString(dt1.Year - 1) : dt1.Year.ToString());
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 3)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt1 = System.DateTime.Today;
            // Previous fiscal year. With FirstMonth 4 in month 6, From is 01 of month 4 of year
            // minus one; d1 is the first day of month 4 next year and d2 the day before, the last
            // day of month 3, shown with this year, so To is 31 of month 3. Before the first
            // fiscal month both ends move back one more year.
            if (dt1.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + (dt1.Year - 1 - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + (dt1.Year - 1);
            }
            if (dt1.Month < FirstMonth)
            {
                DateTime d1 = new DateTime(dt1.Year, FirstMonth, 1);
                TimeSpan oneDay = new TimeSpan(24, 0, 0);
                DateTime d2 = d1.Subtract(oneDay);
                lblToDt.Text = d2.Day + "-" + Move.getMonthInWords(d2.Month) + "-" + (d2.Year - 1);
            }
            else
            {
                DateTime d1 = new DateTime(dt1.Year + 1, FirstMonth, 1);
                TimeSpan oneDay = new TimeSpan(24, 0, 0);
                DateTime d2 = d1.Subtract(oneDay);
                lblToDt.Text = d2.Day + "-" + Move.getMonthInWords(d2.Month) + "-" + (d2.Year - 1);
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // The N-days option clears both dates and shows txtNDays; txtNDays_TextChanged fills the
        // dates once a number is entered.
        if (cmbOption.SelectedIndex == 4)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            lblNDays.Visible = true;
            txtNDays.Visible = true;
        }
        if (cmbOption.SelectedIndex == 5)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt1 = System.DateTime.Today;
            // DayOfWeek counts Sunday as 0, so the range runs from Sunday to Saturday: on a
            // Wednesday (3), From is 3 days back and To 3 days ahead.
            int weekstart = (int)dt1.DayOfWeek;
            int weekend = 6 - (int)dt1.DayOfWeek;
            DateTime dt2 = dt1.Subtract(new TimeSpan(weekstart, 0, 0, 0));
            DateTime dt3 = dt1.Add(new TimeSpan(weekend, 0, 0, 0));
            lblFromDt.Text = dt2.ToString("dd-MMM-yyyy");
            lblToDt.Text = dt3.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 6)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            dt1 = System.DateTime.Today;

            // Previous week: this week's Sunday minus 7 days, through that day plus 6, its
            // Saturday.
            int weekstart = (int)dt1.DayOfWeek;
            DayOfWeek day = dt1.DayOfWeek;

            DateTime dt2 = dt1.Subtract(new TimeSpan(weekstart, 0, 0, 0));
            DateTime dt3 = dt2.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime dt4 = dt3.Add(new TimeSpan(6, 0, 0, 0));
            lblFromDt.Text = dt3.ToString("dd-MMM-yyyy");
            lblToDt.Text = dt4.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // The custom range enables both boxes, triggers the popupCalender client function and
        // prefills fiscal year to date as option 1 does.
        if (cmbOption.SelectedIndex == 7)
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PopupCalender", "popupCalender();", true);
            dt1 = System.DateTime.Today;
            if (dt1.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + (dt1.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + dt1.Year;
            }

            lblToDt.Text = dt1.Day + "-" + Move.getMonthInWords(dt1.Month) + "-" + dt1.Year;
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
    }
    /// <summary>
    /// From is today minus N whole days and To is today, so an N of 7 spans eight calendar dates
    /// counting both ends. Text that is not an integer shows a red message and leaves the dates as
    /// they were.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, EventArgs e)
    {
        Report Move = new Report();
        DateTime dt0 = System.DateTime.Today;
        bool iConv = IsNumeric(txtNDays.Text);
        if (iConv == false)
        {
            lblDateMessage.ForeColor = Color.Red;
            lblDateMessage.Text = "Enter Valid N Days.";
        }
        else
        {
            TimeSpan ts = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
            DateTime dt3 = dt0.Subtract(ts);
            lblFromDt.Text = dt3.ToString("dd-MMM-yyyy");
            lblToDt.Text = dt0.ToString("dd-MMM-yyyy");
        }
    }

    /// <summary>
    /// Int32.TryParse accepts surrounding whitespace and a leading sign; empty or decimal text
    /// returns false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isNum;
        int retNum;
        isNum = Int32.TryParse(NDays, out retNum);
        return isNum;
    }

    /// <summary>
    /// mvTrVsAc is multiview control that Display either Criteria View or Grid Display View
    /// </summary>
    protected void mvTrVsAc_ActiveViewChanged(object sender, EventArgs e)
    {
        if (mvTrVsAc.ActiveViewIndex == 1)
        {
            // Registered through ScriptManager so the seturl call also runs after partial
            // UpdatePanel postbacks.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
        }
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Returns to the criteria view; the selections remain in the controls' view state.
        mvTrVsAc.ActiveViewIndex = 0;
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // IsDirectExport is a field reset on every request, so setting it here affects only this
        // call of btnGenrate_Click, which does not read the null sender and arguments.
        IsDirectExport = true;
        btnGenrate_Click(null, null);
    }
}
