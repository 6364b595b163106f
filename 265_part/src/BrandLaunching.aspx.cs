/*
 * Builds a new-brand tracking report. Choosing a brand fills a checkbox list of that brand's
 * items, all preselected. The user moves grouping controls from lstGroup into lstRows and copies
 * row controls into lstOrderBy. Generate checks the inputs in a fixed order, runs
 * SP_KFUltraTracking_Parameterised with comma-joined lists, shows the exported HTML in Label1 and
 * keeps the DataSet in Session["ds"]; Export to Excel and Add Favourite both depend on that
 * earlier run. The list fields are reset on every request and rebuilt from the controls inside
 * each handler. conn is created per request and opened only around reader queries.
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

public partial class BrandLaunching : System.Web.UI.Page
{

    /// <summary>
    /// Created anew in every Page_Load and closed in each handler's finally block.
    /// </summary>
    OdbcConnection conn;
    string connectionString;
    string strCmd;

    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    /// <summary>
    /// Filled from Session["UserId"] on every request and sent to the procedure and the favourite
    /// string.
    /// </summary>
    string UserId;
    /// <summary>
    /// itemIds, strRows and strOrderBy accumulate comma-terminated lists during one handler.
    /// Page_Load clears them, so values never carry over between postbacks.
    /// </summary>
    string itemIds;
    string strRows;
    string strOrderBy;
    /// <summary>
    /// Holds the HTML returned by the export helper.
    /// </summary>
    string abc = "";

    OdbcDataReader rdr;
    OdbcCommand cmd2;
    OdbcCommand cmd1;
    OdbcDataAdapter da;
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    GenClass objGen = new GenClass();
    Export exp = new Export();
    string strSelDivision;
    string ControlId = "";
    string query = "";
    string strQuery = "";
    string fvClause = "";
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Disables the button in the browser before posting back, so one click starts only one
        // report run.
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
        itemIds = "";
        strOrderBy = "";
        strRows = "";
        lblErrorMessage.Text = "";
    
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
     
        UserId = (string)Session["UserId"];

        if (!Page.IsPostBack)
        {
            lblBrand.Text = objGen.getLabelName("BRAND");
            DIV1.Visible = false;
            try
            {
                Session["GroupID"] = null;
                oDS = new DataSet();

                // The session key must be set. An empty value leaves strSelDivision null, and the
                // query then has no where clause. Double quotes become single quotes so the
                // criteria can be used as SQL string literals.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strSelDivision = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }

                strCmd = "SELECT distinct BRANDId as Id, BRAND as Name FROM Pitem " + strSelDivision + " order by name";
                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS);
                ddlBrand.DataSource = oDS.Tables[0];
                ddlBrand.DataTextField = "Name";
                ddlBrand.DataValueField = "ID";
                ddlBrand.DataBind();
                // Index 0 is the prompt, which is why btnGenerate_Click requires SelectedIndex >
                // 0.
                ddlBrand.Items.Insert(0, "Select Brand");
                query = "";
                query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' and ControlId in ('PARTY','AREA','CUSTOMERCLASS','LICENCETYPE','LICENCENO','OCTROIZONE') order by controlname";
                ds1 = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
                DataView dvList = new DataView();
                dvList = ds1.Tables["Category"].DefaultView;
                dvList.Sort = "ControlName";
                // The sorted view of group controls is also kept in Session["GroupID"]. Each
                // Parameter value is a comma list of control ids that btnAddRows_Click expands.
                Session["GroupID"] = dvList;
                lstGroup.DataSource = dvList;
                lstGroup.DataTextField = "ControlName";
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();
                Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";

            }
            catch (OdbcException ex)
            {
            }

        }

    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {

            // Counts lstRows entries only to check that at least one row control exists.
            int Count = 0;

            foreach (ListItem list in lstRows.Items)
            {
                Count += 1;


            }
            if (Count > 0)
            {
                foreach (ListItem list in (chkLstItems.Items))
                {
                    if (list.Selected == true)
                        itemIds = itemIds + "'" + list.Value.Replace("'", "''") + "',";




                }
                foreach (ListItem list in lstRows.Items)
                {
                    // The leading comma keeps whole values from matching parts of others: with
                    // strRows "PARTY,AREA," the value AREA is found as ",AREA," and is not added
                    // again.
                    if (("," + strRows).Contains("," + list.Value + ",") == false)
                        strRows = strRows + list.Value + ",";

                }
                foreach (ListItem list in lstOrderBy.Items)
                {
                    if (("," + strOrderBy).Contains("," + list.Value + ",") == false)
                        strOrderBy = strOrderBy + list.Value + ",";
                }
                // The checks run in order: brand, both dates, months present, numeric, above zero,
                // a PARTY row, items, rows, then order by. Only the first failure is shown.
                if (ddlBrand.SelectedIndex > 0)
                {
                    if (lblFromDt.Text != "" && lblToDt.Text != "")
                    {
                        int n;
                        bool isNumeric = int.TryParse(txtNoOfMonths.Text, out n);

                        if (txtNoOfMonths.Text != "")
                        {
                            if (isNumeric == true)
                            {
                                // A number above 32767 passes int.TryParse but makes Int16.Parse
                                // throw. The catch below logs it and shows no message.
                                if (Int16.Parse(txtNoOfMonths.Text) > 0)
                                {
                                    // This is a substring test, so any row control id containing
                                    // PARTY passes.
                                    if (strRows.Contains("PARTY"))
                                    {
                                        if (itemIds != "")
                                        {
                                            if (strRows != "")
                                            {
                                                if (strOrderBy != "")
                                                {

                                                    ds = new DataSet();
                                                    // ODBC binds the ? markers by position, so the order
                                                    // of the nine AddWithValue calls must match the
                                                    // procedure's parameter order; the @ names are not
                                                    // used for binding.
                                                    OdbcDataAdapter dacmd = new OdbcDataAdapter("EXEC SP_KFUltraTracking_Parameterised ?,?,?,?,?,?,?,?,?", conn);
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@UserId", UserId);
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@BrandId", ddlBrand.SelectedValue.ToString());
                                                    // Each Substring drops the trailing comma. These
                                                    // three lists are known to be non-empty at this
                                                    // point.
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@ItemIds", itemIds.Substring(0, itemIds.Length - 1));
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@Rows", strRows.Substring(0, strRows.Length - 1));
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@OrderBy", strOrderBy.Substring(0, strOrderBy.Length - 1));
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@NoOfMonths", n);
                                                    dacmd.SelectCommand.Parameters.AddWithValue("@Extra", "");
                                                    dacmd.SelectCommand.CommandTimeout = 0;
                                                    Session["ErrorPosition"] = "After EXEC prDistributorStatus";
                                                    dacmd.Fill(ds);
                                                    // Kept in session so btnExportExcel_Click can
                                                    // rebuild the same output on a later postback.
                                                    Session["ds"] = ds;
                                                    abc = exp.Export_Master_ExcelKFUTrackingPara((string)Session["CompName"], "", "", "", "", ds, true, true);
                                                    Label1.Text = abc;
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

            // Fill opens and closes the connection itself, so conn is normally closed already when
            // this runs.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {



        // The file name uses the user name plus a timestamp with month abbreviation and 12-hour
        // clock, such as user_NewBrandLaunching_2024Jan05031522.xls. It is mapped relative to the
        // page's folder, and the window.open below uses the same relative path.
        string reportpath = (string)Session["UserName"] + "_NewBrandLaunching_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string abc = "";
        string ResultPath = string.Empty;

        ResultPath = Server.MapPath(reportpath);

        if (System.IO.File.Exists(ResultPath))
        {
            System.IO.File.Delete(ResultPath);
        }
        System.IO.StringWriter sw = new System.IO.StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);


        // Reads the DataSet stored by btnGenerate_Click. This time it passes a report title,
        // unlike the on-screen version.
        abc = exp.Export_Master_ExcelKFUTrackingPara((string)Session["CompName"], "New Brand Tracking Report", "", "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter file = System.IO.File.AppendText(ResultPath);

        file.WriteLine(abc);
        file.Close();
        // Session["IsExcel"] must be set. When it is true, the written HTML file is passed to
        // SaveAsExcel before it is opened.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel == true)
        {
            objGen.SaveAsExcel(ResultPath);

        }
        string strnewWindowStartupScript = "<script language=JavaScript>window.open('" + reportpath + "','NewBrandLaunching','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Registers the popup script only once per page render under the key "clientScript".
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strnewWindowStartupScript);
        }

    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {

        // Unlike btnGenerate_Click, item ids here are neither quoted nor escaped, so the saved
        // list is plain, like 12,15.
        foreach (ListItem list in (chkLstItems.Items))
        {
            if (list.Selected == true)
                itemIds = itemIds + list.Value + ",";
        }
        foreach (ListItem list in lstRows.Items)
        {
            if (("," + strRows).Contains("," + list.Value + ",") == false)
                strRows = strRows + list.Value + ",";

        }
        foreach (ListItem list in lstOrderBy.Items)
        {
            if (("," + strOrderBy).Contains("," + list.Value + ",") == false)
                strOrderBy = strOrderBy + list.Value + ",";
        }

        ControlId = "516";
        if (itemIds == "" || strRows == "" || strOrderBy == "")
        {
            lblErrorMessage.Text = "Select Items, Row Controls and Order By Control";
            return;
        }
        // Joins all report inputs with underscores in the same order as the procedure parameters,
        // such as U1_B7_12,15_PARTY,AREA_PARTY_<from>_<to>_6. It is URL-encoded before being
        // placed in the query string.
        fvClause = UserId + "_" + ddlBrand.SelectedValue.ToString() + "_" + itemIds.Substring(0, itemIds.Length - 1) + "_" + strRows.Substring(0, strRows.Length - 1) + "_" + strOrderBy.Substring(0, strOrderBy.Length - 1) + "_" + lblFromDt.Text + "_" + lblToDt.Text + "_" + txtNoOfMonths.Text;
        string sQry = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + HttpUtility.UrlEncode(fvClause) + "&ReportHead=&ID=";
        string sPopUpString = "<Script language=javascript>" +
                "mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");" +
                "mywin.location.href=\"" + sQry + "\";" +
                "mywin.focus();</script>";

        Response.Write(sPopUpString);
    }

    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {


        DIV1.Visible = true;
        abc = "";

        // Items are linked to the brand through itemdetails rows with Groupid 'Brand'. The brand
        // id has its single quotes doubled before going into the literal.
        chkLstItems.DataSource = objGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], " itemmaster where id in ( select distinct itemid  from itemdetails where Groupid='Brand' and subgroupid in ('" + ddlBrand.SelectedValue.ToString().Replace("'", "''") + "'))" + " order by displayorder");
        chkLstItems.DataTextField = "Name";
        chkLstItems.DataValueField = "id";
        chkLstItems.DataBind();
        // Every item starts selected, so a report covers the whole brand unless the user unticks
        // items.
        foreach (ListItem list in (chkLstItems.Items))
        {
            if (list.Selected == false)
                chkLstItems.Items[(chkLstItems.Items.IndexOf(list))].Selected = true;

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
    /// Turns the selected group into its row controls. The group's Parameter (the last matching row
    /// wins) is split on commas, each id becomes its own ? parameter, and every control found is
    /// added to lstRows unless an equal item is already there. The group is then removed from
    /// lstGroup. With no group selected, SelectedItem is null, and the resulting exception is
    /// logged.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        string catId = string.Empty;
        string[] split = null;
        string finalId = "";

        try
        {
            conn.Open();
            strQuery = "select controlname,PArameter from ReportControlMaster where ControlName in (?)";
            cmd1 = new OdbcCommand(strQuery, conn);
            cmd1.Parameters.AddWithValue("@ControlName", lstGroup.SelectedItem.Text);
            rdr = cmd1.ExecuteReader();
            while (rdr.Read())
            {
                catId = rdr["PArameter"].ToString();
            }
            // catId starts as an empty string, so a group with no match gives a single empty id
            // and no controls are added.
            if (catId != null)
            {
                split = catId.Split(',');
            }
            cmd1 = new OdbcCommand();
            cmd1.Connection = conn;
            strQuery = "select controlname,controlid from ReportControlMaster where Controlid in (" + AddInParameters(cmd1, split) + ")";
            cmd1.CommandText = strQuery;
            rdr = cmd1.ExecuteReader();
            while (rdr.Read())
            {
                ListItem item = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());

                // ListItem equality compares both text and value, so only exact duplicates are
                // skipped.
                if (lstRows.Items.IndexOf(item) == -1)
                {
                    lstRows.Items.Add(item);
                }
            }
            conn.Close();

            ListItem CntControl = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);

            lstGroup.Items.Remove(CntControl);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BrandLaunching.aspx.cs :btnAddRow ", ex.ToString());
        }
        finally
        {

            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }
    /// <summary>
    /// Removes the selected row control and puts it back in lstGroup unless it is PARTYCODE or
    /// already there. It then rebinds lstGroup in ControlName order and drops the same item from
    /// lstOrderBy.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            String[] RemovalItems = lstRows.SelectedItem.Value.Split(',');

            ListItem CntControl = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);

            lstRows.Items.Remove(CntControl);

            if (lstGroup.Items.Contains(CntControl) == false)
            {
                if (CntControl.Text != "PARTYCODE")
                {
                    lstGroup.Items.Add(CntControl);
                }
            }

            DataTable dt = new DataTable();
            dt.Columns.Add("ControlName", typeof(string));
            dt.Columns.Add("Parameter", typeof(string));

            foreach (ListItem li in lstGroup.Items)
                dt.Rows.Add(li.Text.ToString(), li.Value.ToString());

            // Binding a DataTable uses its DefaultView, so this sort decides the rebound order.
            dt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dt;
            lstGroup.DataBind();


            // Removal runs once per comma part of the value. Removing an item that is no longer
            // present has no effect.
            for (int i = 0; i < RemovalItems.Length; i++)
            {
                if (lstOrderBy.Items.Count > 0)
                {
                    lstOrderBy.Items.Remove(CntControl);
                }
            }

        }
    }

    /// <summary>
    /// Looks up the controls named by the selected row's comma-separated value and adds any not yet
    /// present to lstOrderBy. It then clears the row selection so the next click needs a fresh
    /// pick.
    /// </summary>
    protected void btnOrderBy_Click(object sender, EventArgs e)
    {
        string[] split = null;
        string finalId = "";

        try
        {

            if (lstRows.SelectedIndex > -1)
            {

                string lstSelected = lstRows.SelectedValue;
                if (lstSelected != null)
                {
                    split = lstSelected.Split(',');
                }
                conn.Open();
                // The same lookup runs once per item in lstRows with identical parameters; the
                // IndexOf check keeps a single copy of each result.
                foreach (object l in lstRows.Items)
                {
                    cmd1 = new OdbcCommand();
                    cmd1.Connection = conn;
                    strQuery = "select controlname,controlid from ReportControlMaster where Controlid in (" + AddInParameters(cmd1, split) + ")";
                    cmd1.CommandText = strQuery;
                    rdr = cmd1.ExecuteReader();
                    while (rdr.Read())
                    {
                        ListItem item2 = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());

                        if (lstOrderBy.Items.IndexOf(item2) == -1)
                        {
                            lstOrderBy.Items.Add(item2);
                        }


                    }
                }
                conn.Close();
            }
            lstRows.SelectedIndex = -1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BrandLaunching.aspx.cs :btnOrderBy ", ex.ToString());
        }
        finally
        {

            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    private static string AddInParameters(OdbcCommand command, string[] values)
    {
        string[] markers = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue("@p" + i, values[i]);
            markers[i] = "?";
        }
        return string.Join(",", markers);
    }

    protected void btnRemoveOrderBy_Click(object sender, EventArgs e)
    {

        if (lstOrderBy.SelectedIndex != -1)
        {

            lstOrderBy.Items.Remove(lstOrderBy.SelectedItem);
        }
    }

    protected void lstOrderBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Clears the row selection so that selecting an order-by entry does not leave a row
        // selected for the Order By button.
        lstRows.SelectedIndex = -1;
    }

    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        // The @Rows list is built in lstRows order, so moving entries here changes the column
        // order sent to the procedure; lstOrderBy order likewise becomes @OrderBy.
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
