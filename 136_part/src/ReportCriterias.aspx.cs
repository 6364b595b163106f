/*
 * Code-behind for a report criteria page, where the user picks row and column groupings and
 * filters before a report is produced. On the first request it runs one stored procedure that
 * returns many result sets and caches each one in session state. It also reads several SETTINGS
 * rows and binds the grouping list, the filter dropdown and the unit-of-measure dropdown. It seeds
 * a keyed GroupList table with the user's reporting area, if there is one. Every request opens a
 * connection in Page_Load, reads FIRSTMONTH and the Excel-upload switch, and closes the connection
 * in finally. The button handlers move items between lstGroup and lstRows/lstColumns and enforce
 * the placement rules.
 */
#region NameSpace(s)...
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Runtime.InteropServices.WindowsRuntime;
using AjaxControlToolkit;
using System.Data.Odbc;
using System.Configuration;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Collections.Generic;
#endregion

public partial class ReportCriterias : System.Web.UI.Page, IRequiresSessionState
{
    #region Variable Declaration

    string contents = string.Empty;
    string query;
    DataSet dsCriteria = new DataSet();
    OdbcDataAdapter daCriteria = new OdbcDataAdapter();
    OdbcConnection con = new OdbcConnection();
    OdbcConnection con1 = new OdbcConnection();
    DataTable dtCr;
    DataSet dtset;
    string colGroup;
    string rowGroup;
    OdbcCommand cm;
    int rowGroupCnt;
    int FirstMonth;
    OdbcCommand cmd1;
    int Colno;
    int rowNo;
    OdbcDataReader rdr;
    string strQuery;
    string UserId;
    int year;
    int Remain;
    int month;
    string strLoginId;
    int ToDateYear;
    int ToDateRemain;
    int ToDateMonth;
    DateTime t; // current date...
    /// <summary>
    /// Holds three dates in turn: first 1 January of the current year, then on first load the 1st
    /// of the current month, then the last day of that month.
    /// </summary>
    DateTime t1;
    string abc;
    bool IsDirectExport = false;
    #endregion
    #region PageLoad...
    /// <summary>
    /// Work outside the !IsPostBack block runs on every postback. A single connection, con, serves
    /// all the direct commands and is closed in finally whether or not an OdbcException occurred.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            this.Page.Header.DataBind();
            // The appended postback reference submits the form explicitly after the script
            // disables the button. Because the button stays disabled while the request runs, a
            // second click cannot start another export.
            btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
            // Read-only is set as an HTML attribute rather than disabling the box, so the value
            // the page writes into it still posts back.
            txtAreaName.Attributes.Add("readonly", "readonly");
            strLoginId = (string)(Session["LoginId"]);
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // con1 is created but never opened here; finally closes it only if it is open.
            con1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();
            t = DateTime.Today;
            UserId = (string)Session["UserId"];
            string UserAreaID = (string)Session["UserAreaID"];
            t1 = new DateTime(t.Year, 1, 1);
            // These session keys record how far processing got; ErrorPosition is overwritten at
            // several later steps.
            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before select query for SUBGROUPMASTER";
            lblDateMessage.Text = "";
            if (!Page.IsPostBack)
            {
                string temp1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IncludeValidationFlag'");
                // bool.Parse accepts only "true" or "false" in any case. Any other value throws
                // FormatException, which the OdbcException handler does not catch.
                chkIncludeDateValidation.Checked = bool.Parse(temp1);
                string tempActive = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'ACTIVEFLAG'");
                // An empty ACTIVEFLAG setting falls back to "1".
                if (tempActive == "") ddlActive.SelectedValue = "1"; else ddlActive.SelectedValue = tempActive;
                Session["SalesSubTotal"] = "";
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
                t1 = new DateTime(t.Year, t.Month, 1);
                lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                // Moves to the last day of the month. For a day in February of a leap year, 1 Feb
                // plus one month is 1 Mar, minus one day is 29 Feb, and DaysInMonth then gives 29
                // for the label.
                t1 = t1.AddMonths(1).AddDays(-1);
                lblToDt.Text = System.DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                query = "";
                query = "Exec [prSalesanalysisLoad] ?,?,?";
                daCriteria = new OdbcDataAdapter(query, con);
                // ODBC binds the three ? markers by position, so these parameters must be added in
                // this order; the @ names do not match them to the markers. A null login id is
                // sent as an empty string.
                daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                // Session["UserAreaID"] and Session["SelDevision"] must already be set, or
                // ToString throws NullReferenceException.
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaID", Session["UserAreaID"].ToString());
                daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                // A CommandTimeout of 0 makes the command wait with no time limit.
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria);
                // Result sets are mapped by their position, so the procedure must return them in
                // exactly this order.
                dtUserCust = dsCriteria.Tables[0];
                dtUsermst = dsCriteria.Tables[1];
                dtCustomermst = dsCriteria.Tables[2];
                dtDefaultDist = dsCriteria.Tables[3];
                dtFirmName = dsCriteria.Tables[4];
                dtArea = dsCriteria.Tables[5];
                dtCity = dsCriteria.Tables[6];
                dtDistrict = dsCriteria.Tables[7];
                dtCountry = dsCriteria.Tables[8];
                dtState = dsCriteria.Tables[9];
                dtSubzone = dsCriteria.Tables[10];
                dtZone = dsCriteria.Tables[11];
                dtCustArea = dsCriteria.Tables[12];
                dtDistArea = dsCriteria.Tables[13];
                dtDistGroup = dsCriteria.Tables[14];
                dtUOM = dsCriteria.Tables[15];
                dtDistBranch = dsCriteria.Tables[16];
                dtCustBranch = dsCriteria.Tables[17];
                dtSurgeon = dsCriteria.Tables[18];
                dtRoute = dsCriteria.Tables[19];
                dtDistERPCode = dsCriteria.Tables[20];
                dtDistERPCodeValid = dsCriteria.Tables[21];
                dtYear = dsCriteria.Tables[22];
                dtMonth = dsCriteria.Tables[23];
                dtDay = dsCriteria.Tables[24];
                // With an empty ItemClassificationCriteria, set 25 feeds both dt and dtUserDiv and
                // the remaining sets run from 26 to 31. Otherwise every later set shifts up by
                // one, with dtUserDiv at 26 and dtItemAlias at 32.
                if(Session["ItemClassificationCriteria"].ToString() == "")
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[25];
                    dtItem = dsCriteria.Tables[26];
                    dtManager = dsCriteria.Tables[27];
                    dtProductTree = dsCriteria.Tables[28];
                    dtDistValid = dsCriteria.Tables[29];
                    dtDivisionValid = dsCriteria.Tables[30];
                    dtItemAlias = dsCriteria.Tables[31];
                }
                else
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[26];
                    dtItem = dsCriteria.Tables[27];
                    dtManager = dsCriteria.Tables[28];
                    dtProductTree = dsCriteria.Tables[29];
                    dtDistValid = dsCriteria.Tables[30];
                    dtDivisionValid = dsCriteria.Tables[31];
                    dtItemAlias = dsCriteria.Tables[32];
                }
                // Each table is cached in session so later postbacks can reuse it without running
                // the procedure again.
                Session["table1"] = dtUserCust;
                Session["UserMst"] = dtUsermst;
                Session["Customermst"] = dtCustomermst;
                Session["DefaultDist"] = dtDefaultDist;
                Session["GroupFirmMaster"] = dtFirmName;
                Session["Area"] = dtArea;
                Session["City"] = dtCity;
                Session["District"] = dtDistrict;
                Session["Country"] = dtCountry;
                Session["State"] = dtState;
                Session["Subzone"] = dtSubzone;
                Session["Zone"] = dtZone;
                Session["CustAreaMst"] = dtCustArea;
                Session["DistAreaMst"] = dtDistArea;
                Session["table"] = dt;
                Session["table2"] = dtUserDiv;
                Session["ItemMst"] = dtItem;
                Session["Manager"] = dtManager;
                Session["DistGroup"] = dtDistGroup;
                Session["dtUOM"] = dtUOM;
                Session["DistBranch"] = dtDistBranch;
                Session["CustBranch"] = dtCustBranch;
                Session["Surgeon"] = dtSurgeon;
                Session["Route"] = dtRoute;
                Session["dtProductTree"] = dtProductTree;
                Session["dtDistValid"] = dtDistValid;
                Session["dtDivisionValid"] = dtDivisionValid;
                Session["dtDistERPCode"] = dtDistERPCode;
                Session["dtDistERPCodeValid"] = dtDistERPCodeValid;
                Session["dtItemAlias"] = dtItemAlias;
                Session["dtYear"] = dtYear;
                Session["dtMonth"] = dtMonth;
                Session["dtDay"] = dtDay;

                // quoted_identifier off lets double-quoted text in the criteria act as string
                // literals. With a criteria of X, the query ends in "from pitem  Where X )"; with
                // no criteria it ends in "from pitem )".
                query = "set quoted_identifier off " + " select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";
                if(Session["ItemClassificationCriteria"].ToString() != "")
                {
                    query = query + " Where " + Session["ItemClassificationCriteria"].ToString() + " ";
                }
                query = query + ")";
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "CompanyMaster", query);
                dtCompanyMaster = ds.Tables[0];
                Session["dtCompanyMaster"] = dtCompanyMaster;
                
                Session["ErrorPosition"] = "Total Record For table ";
                string[] strConsider = null;
                OdbcCommand OdbCon = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", con);
                // A missing ConsiderReportDate row makes ExecuteScalar return null, and ToString
                // then throws.
                string temp = OdbCon.ExecuteScalar().ToString();
                strConsider = temp.ToString().Split(',');
                // Each comma-separated entry becomes an item whose value is its index, so "A,B"
                // yields ("A","0") and ("B","1").
                for (int i = 0; i < strConsider.Length; i++)
                {
                    ddlInvTP.Items.Add(new ListItem(strConsider[i], i.ToString()));
                }
                query = "";

                query= "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' order by controlname";
                
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
                Session.Remove("GroupID");
                
                DataView dv = new DataView();
                // The sorted view is kept in session as GroupID and bound to lstGroup, with
                // ControlName as the text and Parameter as the value.
                dv = ds.Tables["Category"].DefaultView;
                dv.Sort = "ControlName";
                Session["GroupID"] = dv;
                lstGroup.DataSource = dv;
                lstGroup.DataTextField = "ControlName";
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();
                Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";
                query = "";
                query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' order by controlname";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                dtCr = dsCriteria.Tables["Criteria"];
                Session["dtCra"] = dtCr;
                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();
                // Items.Insert with a string adds a placeholder whose text and value are both
                // "Select Filter" at index 0, ahead of the bound criteria.
                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");
                Session["ErrorPosition"] = "After select query  for ITEMMASTER";
                dtset = new DataSet();
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                DataColumn[] Group = new DataColumn[1];
                // The primary key is the Name column, so adding a second row with the same Name
                // throws ConstraintException. The row written below uses "GroupID", which still
                // finds the GroupId column because DataRow name lookup ignores case when the match
                // is unique.
                Group[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = Group;
                Session["grpList"] = dataTable;
                OdbcCommand tempName1 = new OdbcCommand("select AreaId from UserReportingArea where userid=?", con);
                tempName1.Parameters.AddWithValue("@UserId", UserId ?? "");
                // Only the first AreaId returned for the user is used. A null result skips the
                // reporting-area setup entirely.
                string tempName2 = (string)tempName1.ExecuteScalar();
                if (tempName2 != null)
                {
                    OdbcCommand ad = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                    ad.Parameters.AddWithValue("@ID", tempName2);
                    object Name = ad.ExecuteScalar();
                    // The area is recorded only when SUBGROUPMASTER has a non-null name for that
                    // id. It then goes into session, into lstCriteria with the "AREA:  " prefix,
                    // and into GroupList with the same text as Name.
                    if (Name != null && Name != DBNull.Value)
                    {
                        string rptArea = Name.ToString();
                        Session["ReportingArea"] = rptArea;
                        Session["ReportingAreaID"] = tempName2;
                        lstCriteria.Items.Add("AREA:  " + rptArea);
                        dataTable = (DataTable)Session["grpList"];
                        DataRow r = dataTable.NewRow();
                        r["GroupID"] = "AREA";
                        r["Name"] = "AREA:  " + rptArea;
                        r["ID"] = tempName2;
                        dataTable.Rows.Add(r);
                        Session["grpList"] = dataTable;
                    }
                }
                
                string TempUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                query = "select ID,UOMDescription from UOMMaster";
                DataSet uomset = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
                if (uomset.Tables.Count > 0)
                {
                    ddlValueQty.DataSource = uomset;
                    ddlValueQty.DataTextField = "UOMDescription";
                    ddlValueQty.DataValueField = "ID";
                    ddlValueQty.DataBind();
                    // "ReportingUnit" with value "0" is appended after the bound units and acts as
                    // the default when DefaultUOM is empty.
                    ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));
                    if (TempUOM != "")
                    {
                        // The DefaultUOM value must match one of the item values. Otherwise
                        // setting SelectedValue throws ArgumentOutOfRangeException.
                        ddlValueQty.SelectedValue = TempUOM;
                    }
                    else
                    {
                        ddlValueQty.SelectedValue = "0";
                    }
                    PanelOutputIn.Visible = true;
                }
            }
            Session["ErrorPosition"] = "Before OdbcCommand()";
            cmd1 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            // FIRSTMONTH is read on every request, including postbacks, and must be an integer or
            // int.Parse throws.
            FirstMonth =int.Parse( cmd1.ExecuteScalar().ToString());
            string isExcel = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsExcelCriteria'");
           
            // An empty IsExcelCriteria or "false" hides the upload controls, and "true" shows
            // them. Any other text makes bool.Parse throw FormatException.
            if(isExcel == "" || !bool.Parse(isExcel.ToLower()))
            {
                fuBrowseExcel.Visible = false;
                btnUploadCriteria.Visible = false;
            }
            else if(bool.Parse(isExcel.ToLower()))
            {
                fuBrowseExcel.Visible = true;
                btnUploadCriteria.Visible = true;
            }

        }
        catch (OdbcException oExec)
        {
            // Only ODBC errors are logged here; after the return the finally block still closes
            // the connections.
            exp.WriteToLog("SalesAnalysis.aspx.cs :Page_Load()", oExec.ToString());
            return;
        }
        finally
        {
            if ((con.State == ConnectionState.Open))
            {
                con.Close();
            }
            if ((con1.State == ConnectionState.Open))
            {
                con1.Close();
            }
        }
    }
    #endregion
    #region Buuton Click
    /// <summary>
    /// Moves the selected lstGroup item into lstRows. SALESVALUE is refused in rows, and an item is
    /// refused if it is the ALIAS form of a current column or the base of one; for example, with
    /// column CITY, selecting CITYALIAS is rejected.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        string colms = getColumns();
        string[] col = null;
        bool cnt = false;
        if (colms != null)
        {
            col = colms.Split(',');
        }
        // The selected value and a comma are appended before the selection is checked, so with
        // nothing selected SelectedValue is "" and just "," is added.
        tempRowGroup = tempRowGroup + lstGroup.SelectedValue.ToString() + ",";
        if ((lstGroup.SelectedIndex != -1))
        {
            ListItem l = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            if (lstGroup.SelectedItem.Value == "SALESVALUE")
            {
                lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Row";
            }
            else
            {
                for(int i=0; i<col.Length; i++)
                {
                    // The check is made in both directions: col[i] + "ALIAS" catches selecting the
                    // alias of a column, and the second test catches selecting the base when the
                    // alias is already a column.
                    if (col[i] + "ALIAS" == lstGroup.SelectedItem.Text || col[i] == lstGroup.SelectedItem.Text + "ALIAS")
                    {
                        lblDateMessage.Text = col[i] + " Column Control can not Contain alias of same column ";
                        cnt =true;
                    }
                }
                if(!cnt)
                {
                    lstRows.Items.Add(l);
                    // ListItem equality compares Text and Value, so this freshly built item
                    // removes the matching entry from lstGroup.
                    lstGroup.Items.Remove(l);
                }
            }    
        }
        Session["tempRowGroup"] = tempRowGroup;
    }
    /// <summary>
    /// Moves the selected item into lstColumns. CHALAN, VOUCHER, SURGEON and any value containing
    /// PARTY are refused in columns. SALESVALUE is accepted only while lstColumns is empty, and
    /// once it is present no other column can join it. A row whose ALIAS form matches the
    /// selection, or the reverse, also blocks the move.
    /// </summary>
    protected void btnAddCol_Click(object sender, EventArgs e)
    {
        lblDateMessageGrp.Text = "";
        string rows = getRows();
        string colms = getColumns();
        string[] rowsArray = null;
        string[] colArray = null;
        bool cnt = false;
        if (rows != null)
        {
            rowsArray = rows.Split(',');
        }
        if (colms != null)
        {
            colArray = colms.Split(',');
        }
        // As with rows, the value is appended to tempColGroup even when the move is later refused
        // or nothing is selected.
        tempColGroup = tempColGroup + lstGroup.SelectedValue.ToString() + ",";
        if ((lstGroup.SelectedIndex != -1))
        {
            ListItem l = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);

            if (lstGroup.SelectedItem.Value == "CHALAN" || (lstGroup.SelectedItem.Value == "VOUCHER") || (lstGroup.SelectedItem.Value.Contains("PARTY")) || (lstGroup.SelectedItem.Value) == "SURGEON")
            {
                lblDateMessageGrp.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
                cnt = true;
            }
            else if(lstGroup.SelectedItem.Value == "SALESVALUE")
            {
                if (lstColumns.Items.Count > 0)
                {
                    lblDateMessageGrp.Text = "No other controls are allowed with " + lstGroup.SelectedItem.Text + ".";
                    cnt = true;
                }
            }
            else
            {
                for (int i = 0; i < colArray.Length; i++)
                {
                    if(colArray[i] == "SALESVALUE")
                    {
                        lblDateMessageGrp.Text = "No other controls are allowed with " + colArray[i] + ".";
                        cnt = true;
                    }
                }
                for (int i = 0; i < rowsArray.Length; i++)
                {
                    if (rowsArray[i] + "ALIAS" == lstGroup.SelectedItem.Text || rowsArray[i] == lstGroup.SelectedItem.Text + "ALIAS")
                    {
                        lblDateMessageGrp.Text = rowsArray[i] + " Column Control can not Contain alias of same column ";
                        cnt = true;
                    }
                }
            }
            // cnt collects every refusal, so the message shown is the last rule that fired, and
            // the item stays in lstGroup.
            if(!cnt)
            {
                lstColumns.Items.Add(l);
                lstGroup.Items.Remove(l);
            }

        }
        Session["tempColGroup"] = tempColGroup.ToString();
    }
    /// <summary>
    /// Returns the selected row item to lstGroup and rebuilds that list from a DataTable sorted by
    /// ControlName. The rebuild keeps the returned item in alphabetical order instead of at the
    /// end.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        if ((lstRows.SelectedIndex != -1))
        { 
            ListItem l = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            string selectedText = lstRows.SelectedItem.Value;
            string[] tempArray = selectedText.Split(',');
            lstRows.Items.Remove(l);
            lstGroup.Items.Add(l);
            DataTable LstCtrl = new DataTable();
            LstCtrl.Columns.Add("ControlName", typeof(string));
            LstCtrl.Columns.Add("Parameter", typeof(string));
            foreach (ListItem ltm in lstGroup.Items)
            {
                LstCtrl.Rows.Add(ltm.Text.ToString(), ltm.Value.ToString());
            }
            LstCtrl.DefaultView.Sort = "ControlName";
            // Binding a DataTable uses its DefaultView, so the sort set above applies. The text
            // and value field names kept from the first binding still map ControlName and
            // Parameter.
            lstGroup.DataSource = LstCtrl;
            lstGroup.DataBind();
            // Removing l from lstOrderBy and lstSubTotalBy stops them from referring to a control
            // that is no longer a row. Remove does nothing when the item is absent, so repeated
            // passes leave the lists unchanged.
            for (int i = 0; i < tempArray.Length; i++)
            {
                if (lstOrderBy.Items.Count > 0)
                {
                    lstOrderBy.Items.Remove(l);
                }
                if (lstSubTotalBy.Items.Count > 0)
                {
                    lstSubTotalBy.Items.Remove(l);
                }
            }
        }
    }
    /// <summary>
    /// Returns the selected column item to lstGroup and re-sorts that list the same way as a row
    /// removal. Order-by and subtotal lists are not touched here.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, EventArgs e)
    {
        if ((lstColumns.SelectedIndex != -1))
        {
            ListItem l = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstGroup.Items.Add(l);
            lstColumns.Items.Remove(l);
            DataTable LstCtrl = new DataTable();
            LstCtrl.Columns.Add("ControlName", typeof(string));
            LstCtrl.Columns.Add("Parameter", typeof(string));
            foreach (ListItem ltm in lstGroup.Items)
            {
                LstCtrl.Rows.Add(ltm.Text.ToString(), ltm.Value.ToString());
            }
            LstCtrl.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = LstCtrl;
            lstGroup.DataBind();
        }
    }
    #endregion
}
