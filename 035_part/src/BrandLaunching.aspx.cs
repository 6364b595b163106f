/*
 * Runs a brand launch tracking report: the user picks a brand, its items, row controls and sort
 * controls, and the page runs a stored procedure and shows the result as HTML. Page_Load fills the
 * brand list and the control groups on the first request. The Add, Remove and Order By buttons
 * move control entries between lstGroup, lstRows and lstOrderBy, looking up control ids in
 * ReportControlMaster. Generate reads those three lists, checks them, runs the procedure, and
 * keeps the DataSet in Session["ds"]. Export and Add Favourite use that DataSet and the same
 * selections, so Generate has to run first in the session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using CLImport;
using System.IO;
public partial class BrandLaunching : System.Web.UI.Page
{
    #region Variable Declaration
    GenClass objGen = new GenClass();
    Export exp = new Export();
    DataSet ds1 = new DataSet();
    Report Move = new Report();
    DataSet oDS = new DataSet();
    string ControlId = "";
    string query = "";
    string strQuery = "";
    string fvClause = "";
    CLImport.TestMailImport clImport = new TestMailImport();
    /// <summary>
    /// Created again on every request in Page_Load but not opened there; each handler that opens it
    /// also closes it in its finally block.
    /// </summary>
    OdbcConnection conn;
    String connectionString;
    string strCmd;
    string UserId;
    /// <summary>
    /// The same comma-terminated accumulator pattern is used for strRows and strOrderBy below;
    /// Page_Load sets all three to "" so that concatenation and the != "" checks start from an
    /// empty string rather than null.
    /// </summary>
    string itemIds;
    string strRows;
    string strOrderBy;
    OdbcDataReader rdr;
    OdbcCommand cmd2;
    OdbcCommand cmd1;
    DataSet ds = new DataSet();
    OdbcDataAdapter da;
    /// <summary>
    /// Stays null unless a classification criterion exists, in which case it holds a leading "
    /// where " clause; concatenating null adds nothing to the brand query.
    /// </summary>
    string strSelDivision;
    string excelHtml = "";
    #endregion
    #region Events

    /// <summary>
    /// Runs on every request, including postbacks, before the control event handlers.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The client click disables the button and then fires the postback itself, because a
        // disabled button would not submit on its own.
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
        itemIds = "";
        strOrderBy = "";
        strRows = "";
        lblErrorMessage.Text = "";
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        UserId = (string)Session["UserId"];
        // Lists are only bound on the first request; on postbacks their items, and any changes the
        // buttons made to them, come back from view state.
        if (!this.Page.IsPostBack)
        {
            lblBrand.Text = objGen.getLabelName("BRAND");
            DIV1.Visible = false;
            try
            {
                Session["GroupID"] = null;
                oDS = new DataSet();
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    // Double quotes in the stored criterion become single quotes so it can be used
                    // as an SQL string comparison.
                    strSelDivision = " where " + (Session["ItemClassificationCriteria"].ToString()).Replace("\"", "'");
                }
                strCmd = "SELECT distinct BRANDId as Id, BRAND as Name FROM Pitem " + strSelDivision + " order by name";
                da = new OdbcDataAdapter(strCmd, connectionString);
                // A CommandTimeout of 0 removes the time limit for the query.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS);

                ddlBrand.DataSource = oDS.Tables[0];
                ddlBrand.DataTextField = "Name";
                ddlBrand.DataValueField = "ID";
                ddlBrand.DataBind();

                // The placeholder sits at index 0, so later checks use SelectedIndex > 0 to mean
                // that a real brand is chosen.
                ddlBrand.Items.Insert(0, "Select Brand");


                query = "";
                query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' and ControlId in ('PARTY','AREA','CUSTOMERCLASS','LICENCETYPE','LICENCENO','OCTROIZONE') order by controlname";
                ds1 = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
                DataView myView = new DataView();
                myView = ds1.Tables["Category"].DefaultView;
                myView.Sort = "ControlName";
                Session["GroupID"] = myView;

                lstGroup.DataSource = myView;
                lstGroup.DataTextField = "ControlName";
                // The value of each group is its Parameter column; btnAddRows still looks the
                // group up by its ControlName text.
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();

                Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";
            }
            catch (OdbcException)
            {
            }
        }
    }
    /// <summary>
    /// Builds the three selection strings, then checks them in order: rows present, brand, dates,
    /// months non-blank, numeric and positive, a PARTY row, items, rows and order by. Only the
    /// first check that fails sets lblErrorMessage.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            // The loop only counts the entries, so count equals lstRows.Items.Count.
            int count = 0;
            foreach (ListItem Li in lstRows.Items)
            {
                string sd = Li.Text;
                count++;
            }

            if (count > 0)
            {
                foreach (ListItem Li in chkLstItems.Items)
                {
                    if (Li.Selected)
                    {
                        // Each selected id is wrapped in doubled quotes, e.g. ids 5 and 7 give
                        // "''5'',''7'',"; further down the trailing comma is cut and '' becomes ',
                        // giving "'5','7'".
                        itemIds = itemIds + "''" + Li.Value + "'',";
                    }
                }

                foreach (ListItem Li in lstRows.Items)
                {
                    // The Contains check compares whole comma-delimited values, so a value that
                    // is a substring of one already added is still included.
                    if (!("," + strRows).Contains("," + Li.Value + ","))
                    {
                        strRows = strRows + Li.Value + ",";

                    }
                }
                foreach (ListItem Li in lstOrderBy.Items)
                {
                    if (!("," + strOrderBy).Contains("," + Li.Value + ","))
                    {
                        strOrderBy = strOrderBy + Li.Value + ",";
                    }
                }

                if (ddlBrand.SelectedIndex > 0)
                {
                    if ((lblFromDt.Text != "") && (lblToDt.Text != ""))
                    {
                        int outMonths;

                        if (txtNoOfMonths.Text != "")
                        {
                            if (int.TryParse(txtNoOfMonths.Text, out outMonths))
                            {
                                // A value that int.TryParse accepts but that is outside Int16
                                // range makes Int16.Parse throw; the catch below only logs it, so
                                // no message appears on the page.
                                if (Int16.Parse(txtNoOfMonths.Text) > 0)
                                {
                                    // This is a substring test on the joined row string, so any
                                    // row value that contains PARTY passes it.
                                    if ((strRows.Contains("PARTY")) || (strRows.Contains("PARTYCODE")))
                                    {
                                        if (itemIds != "")
                                        {
                                            if (strRows != "")
                                            {
                                                if (strOrderBy != "")
                                                {
                                                    ds = new DataSet();
                                                    // ODBC binds the ? markers by position, so the order
                                                    // of the AddWithValue calls must match the
                                                    // procedure's parameters; the names are not used.
                                                    // The ninth argument is passed as an empty literal.
                                                    OdbcDataAdapter da1 = new OdbcDataAdapter("EXEC SP_KFUltraTracking_Parameterised ?,?,?,?,?,?,?,?,''", conn);
                                                    da1.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                                                    da1.SelectCommand.Parameters.AddWithValue("@BrandId", ddlBrand.SelectedValue.ToString());
                                                    da1.SelectCommand.Parameters.AddWithValue("@ItemIds", itemIds.Substring(0, itemIds.Length - 1).Replace("''", "'"));
                                                    da1.SelectCommand.Parameters.AddWithValue("@Rows", strRows.Substring(0, strRows.Length - 1));
                                                    da1.SelectCommand.Parameters.AddWithValue("@OrderBy", strOrderBy.Substring(0, strOrderBy.Length - 1));
                                                    da1.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
                                                    da1.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
                                                    da1.SelectCommand.Parameters.AddWithValue("@Months", outMonths);
                                                    da1.SelectCommand.CommandTimeout = 0;
                                                    Session["ErrorPosition"] = "After EXEC prDistributorStatus";
                                                    // Fill opens the connection itself and closes it
                                                    // again when it was closed before the call.
                                                    da1.Fill(ds);
                                                    // The export button reads this DataSet, so it has
                                                    // data only after a successful Generate in the same
                                                    // session.
                                                    Session["ds"] = ds;
                                                    excelHtml = exp.Export_Master_ExcelKFUTrackingPara((string)Session["CompName"], "", "", "", "", ds, true, true);
                                                    Label1.Text = excelHtml;
                                                    btnAddFavourite.Enabled = true;
                                                    btnExportExcel.Enabled = true;
                                                }
                                                else
                                                {
                                                    lblErrorMessage.Text = "Select Order By Control";
                                                }
                                            }
                                            else
                                            {
                                                lblErrorMessage.Text = "Select Row Controls";
                                            }
                                        }
                                        else
                                        {
                                            lblErrorMessage.Text = "Select Items";
                                        }
                                    }
                                    else
                                    {
                                        lblErrorMessage.Text = "Select PARTY";
                                    }
                                }
                                else
                                {
                                    lblErrorMessage.Text = "Months For Analysis Must be Greater than 0";
                                }
                            }
                            else
                            {
                                lblErrorMessage.Text = "Months For Analysis not correct";
                            }
                        }
                        else
                        {
                            lblErrorMessage.Text = "Months For Analysis Can Not be Blank";
                        }
                    }
                    else
                    {
                        lblErrorMessage.Text = "Select Date";
                    }
                }
                else
                {
                    lblErrorMessage.Text = "Select Brand";
                }
            }
            else
            {
                lblErrorMessage.Text = "Please add control in Rows.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BrandLaunching.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // The name is built from the user name and the current time in yyyyMMMddhhmmss form; hh is
        // the 12-hour clock, so two runs twelve hours apart in the same minute and second get the
        // same name.
        string sFile = (string)Session["UserName"] + "_NewBrandLaunching_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string FinalStrTable = "";
        string strActualTotal = string.Empty;
        string tempFilePath = string.Empty;
        // MapPath resolves the bare file name relative to this page's folder, which is also where
        // the browser later opens it from.
        tempFilePath = Server.MapPath(sFile);
        if (File.Exists(tempFilePath))
        {
            // Deleting first matters because File.AppendText adds to any existing file instead of
            // replacing it.
            File.Delete(tempFilePath);
        }
        StringWriter sw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);
        // The export gets a report title here, unlike the on-screen call in Generate. If
        // Session["ds"] was never set, a null DataSet is passed.
        FinalStrTable = exp.Export_Master_ExcelKFUTrackingPara((string)Session["CompName"], "New Brand Tracking Report", "", "", "", (DataSet)Session["ds"], true, true);
        StreamWriter fp = File.AppendText(tempFilePath);
        fp.WriteLine(FinalStrTable);
        fp.Close();
        {
            // Session["IsExcel"] must exist; the extra SaveAsExcel step runs only when it is true.
            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel == true)
            {
                objGen.SaveAsExcel(tempFilePath);
            }
        }
        string Script = "<script language=JavaScript>window.open('" + sFile + "','NewBrandLaunching','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key "clientScript" lets the window-open script be registered at most once per
        // response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
        }
    }
    /// <summary>
    /// Saves the current selections as a favourite by opening AddFavouriteReport.aspx with report
    /// ControlId 516 and the selections packed into one string.
    /// </summary>
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        foreach (ListItem Li in chkLstItems.Items)
        {
            if (Li.Selected)
            {
                // Unlike Generate, item ids here are joined without quotes, e.g. "5,7,".
                itemIds = itemIds + Li.Value + ",";
            }
        }
        foreach (ListItem Li in lstRows.Items)
        {
            if (!("," + strRows).Contains("," + Li.Value + ","))
            {
                strRows = strRows + Li.Value + ",";

            }
        }

        foreach (ListItem Li in lstOrderBy.Items)
        {
            if (!("," + strOrderBy).Contains("," + Li.Value + ","))
            {
                strOrderBy = strOrderBy + Li.Value + ",";
            }
        }



        ControlId = "516";
        if (itemIds == "" || strRows == "" || strOrderBy == "")
        {
            lblErrorMessage.Text = "Select Items, Row Controls and Order By Control";
            return;
        }
        // Substring(0, Length - 1) drops the trailing comma. Empty selections return above, so
        // fvClause is never empty when the check below is reached.
        fvClause = UserId + "_" + ddlBrand.SelectedValue.ToString() + "_" + itemIds.Substring(0, itemIds.Length - 1) + "_" + strRows.Substring(0, strRows.Length - 1) + "_" + strOrderBy.Substring(0, strOrderBy.Length - 1) + "_" + lblFromDt.Text + "_" + lblToDt.Text + "_" + txtNoOfMonths.Text;

        if (fvClause != "")
        {
            // UrlEncode keeps the commas and other characters of the packed selection intact
            // inside the query string.
            string url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + HttpUtility.UrlEncode(fvClause) + "&ReportHead=&ID=";
            string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
            // Response.Write puts the script straight into the output stream, ahead of the
            // rendered page markup, and not through ClientScript.
            Response.Write(strScript);
        }
    }
    #endregion
    #region User Defined function

    #endregion
    /// <summary>
    /// Shows the selection area and loads the items of the chosen brand. The brand id has its
    /// single quotes doubled so it stays one SQL string literal.
    /// </summary>
    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        DIV1.Visible = true;
        excelHtml = "";
        chkLstItems.DataSource = objGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], " itemmaster where id in ( select distinct itemid  from itemdetails where Groupid='Brand' and subgroupid in ('" + ddlBrand.SelectedValue.ToString().Replace("'", "''") + "')) order by displayorder");
        chkLstItems.DataTextField = "Name";
        chkLstItems.DataValueField = "id";
        chkLstItems.DataBind();
        // Every item of the newly loaded brand starts out selected; Generate then works on all of
        // them unless the user clears some.
        foreach (ListItem myLI in chkLstItems.Items)
        {
            {
                if (myLI.Selected == false)
                {
                    chkLstItems.Items[chkLstItems.Items.IndexOf(myLI)].Selected = true;
                }
            }
        }
    }
    protected void lstItems_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    protected void chkLstItems_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    protected void lstRows_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Adds the controls of the selected group to lstRows, then removes the group from lstGroup.
    /// Reading SelectedItem.Text throws when no group is selected; the catch logs that.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        string parameter = "";
        string[] arr = null;
        try
        {
            conn.Open();
            {
                strQuery = "select controlname,PArameter from ReportControlMaster where ControlName in (?)";
                cmd1 = new OdbcCommand(strQuery, conn);
                cmd1.Parameters.AddWithValue("@ControlName", lstGroup.SelectedItem.Text);
                rdr = cmd1.ExecuteReader();
                // If several rows share the ControlName, the last row's Parameter is used.
                while (rdr.Read())
                {
                    parameter = rdr["PArameter"].ToString();
                }
                if (parameter != null)
                {
                    // parameter starts as "" and is never null here, so a group with no match
                    // splits into one empty id and the query below returns nothing.
                    arr = parameter.Split(',');
                }


                cmd1 = new OdbcCommand("", conn);
                // AddInParameters adds one ? marker per id to cmd1, e.g. a Parameter of "A,B"
                // gives "in (?,?)".
                strQuery = "select controlname,controlid from ReportControlMaster where Controlid in (" + AddInParameters(cmd1, arr) + ")";
                cmd1.CommandText = strQuery;
                rdr = cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    ListItem list = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                    // IndexOf matches a ListItem by both Text and Value, so a control that is
                    // already in lstRows is not added again.
                    if (lstRows.Items.IndexOf(list) == -1)
                    {
                        lstRows.Items.Add(list);
                    }
                }
                conn.Close();
                ListItem removeitem = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
                // Remove uses the same Text and Value equality, so a new ListItem built from the
                // selected entry finds the entry in the list.
                lstGroup.Items.Remove(removeitem);
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("BrandLaunching.aspx.cs :btnAddRow ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Moves the selected row back to lstGroup, except PARTYCODE, and removes the matching entry
    /// from lstOrderBy.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            string[] s = lstRows.SelectedItem.Value.Split(',');
            ListItem removeitem = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            lstRows.Items.Remove(removeitem);
            if ((!lstGroup.Items.Contains(removeitem)) && (removeitem.Text != "PARTYCODE"))
            {
                // The entry returned to lstGroup keeps the row's controlid as its value, not the
                // Parameter value the group had first.
                lstGroup.Items.Add(removeitem);

            }
            DataTable GridData = new DataTable();
            GridData.Columns.Add("ControlName", typeof(string));
            GridData.Columns.Add("Parameter", typeof(string));
            foreach (ListItem li in lstGroup.Items)
            {
                GridData.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }
            // Binding a DataTable uses its DefaultView, so this sort decides the order in
            // lstGroup. The text and value fields set at first load still apply.
            GridData.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = GridData;
            lstGroup.DataBind();

            // Removing an item that is not there does nothing, so repeating the removal once per
            // comma-separated part has the same effect as removing it once.
            for (int i = 0; i < s.Length; i++)
            {
                if (lstOrderBy.Items.Count > 0)
                {
                    lstOrderBy.Items.Remove(removeitem);
                }
            }
        }
    }
    /// <summary>
    /// Adds the controls named by the selected row's value to lstOrderBy, then clears the row
    /// selection. Nothing happens when no row is selected.
    /// </summary>
    protected void btnOrderBy_Click(object sender, EventArgs e)
    {
        string[] s = null;
        try
        {
            {
                if (lstRows.SelectedIndex > -1)
                {
                    string a;
                    a = lstRows.SelectedValue;
                    if (a != null)
                    {
                        s = a.Split(',');
                    }
                    int count = s.Length;
                    conn.Open();

                    // li is not used inside the loop, so each pass runs the same query for the
                    // selected row; the IndexOf check keeps a single copy of each result.
                    foreach (ListItem li in lstRows.Items)
                    {
                        ListItem onlyItem = li;
                        // A new command is needed on each pass because AddInParameters appends
                        // parameters, and reusing a command would add more of them.
                        cmd1 = new OdbcCommand("", conn);
                        strQuery = "select controlname,controlid from ReportControlMaster where Controlid in (" + AddInParameters(cmd1, s) + ")";
                        cmd1.CommandText = strQuery;
                        rdr = cmd1.ExecuteReader();
                        while (rdr.Read())
                        {
                            ListItem list = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                            if (lstOrderBy.Items.IndexOf(list) == -1)
                            {
                                lstOrderBy.Items.Add(list);
                            }
                        }
                    }
                    conn.Close();
                }
                lstRows.SelectedIndex = -1;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BrandLaunching.aspx.cs :btnOrderBy ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    private static string AddInParameters(OdbcCommand cmd, string[] values)
    {
        string placeholders = "";
        for (int i = 0; i < values.Length; i++)
        {
            placeholders = placeholders + "?,";
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        }
        return placeholders.Remove(placeholders.Length - 1);
    }
    protected void btnRemoveOrderBy_Click(object sender, EventArgs e)
    {
        if (lstOrderBy.SelectedIndex != -1)
        {
            lstOrderBy.Items.Remove(lstOrderBy.SelectedItem);
        }
    }
    /// <summary>
    /// Clearing the row selection means btnOrderBy only acts on a row the user selects again after
    /// working in lstOrderBy.
    /// </summary>
    protected void lstOrderBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        lstRows.SelectedIndex = -1;
    }
    /// <summary>
    /// The four move buttons pass their list to reorderList, with true for the up buttons and false
    /// for the down buttons.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, true);
    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, false);
    }
    protected void btnOrderUp_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstOrderBy, true);
    }
    protected void btnOrderDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstOrderBy, false);
    }
}
