/*
 * Lets a user pick a distributor or a customer with a month and year, shows stock figures from
 * prFetchDistItemOpeningStock in one of three grids chosen by the party's settings row, and saves
 * the sale quantities entered. btnDisplay_Click stores that settings row in Session["dsSetting"],
 * and most later handlers read it, so a display has to run before any editing or row handling.
 * Edited quantities reach the save step in one of two ways: through Session["DicSalesData"],
 * filled as cells change, or through FillDictionary, which reads the grid and ViewState data at
 * save time. SaveSecondarySales then writes distributor figures to MANUALSALESENTRY and SALES, and
 * SaveTertiarySales writes customer figures to RETAILSALES, with one transaction per item.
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
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class DistributorSalesEntryOnline : System.Web.UI.Page
{
    /// <summary>
    /// Helpers used across the page. genObj performs every read: combo fills, scalars, data sets,
    /// label names and the next voucher id. exp writes error lines to the log, and areaObj records
    /// the audit trail during saves. The two save methods do their writes through their own
    /// OdbcConnection instead of genObj.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// Holds sale quantities in units, as decimal text, keyed by item id, or by brand id when
    /// settings column 6 is "19". A page object lives for one request only, so the copy that
    /// survives postbacks is Session["DicSalesData"]. The handlers reload it from there before
    /// changing it and write it back afterwards.
    /// </summary>
    Dictionary<string, string> DicSalesData = new Dictionary<string, string>();
    /// <summary>
    /// Scratch SQL text shared by all methods. The catch blocks in btnSave_Click and in both save
    /// methods log its current value, which is whichever statement was assigned last before the
    /// failure.
    /// </summary>
    string Query;
    /// <summary>
    /// On the first request it fills the party, month and year lists and preselects the current
    /// month and year. On postbacks it only rebuilds the code-created columns of grdSizeOnColumn,
    /// which must exist again before postback events and FillDictionary look up their text boxes.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            try
            {
                // The save button stays hidden until btnDisplay_Click has bound a grid and turned
                // it on.
                btnSave.Visible = false;
                // Seeds the session with an empty dictionary so that code casting
                // Session["DicSalesData"] finds a dictionary even before any display.
                // btnDisplay_Click replaces it with a new one on every display.
                Session["DicSalesData"] = DicSalesData;

                lblDistCust.Text = genObj.getLabelName("DISTRIBUTOR");
                // Lists distributors that have a DistributorSalesEntrySettings row with ModuleType
                // 1. Their AREAID must belong to an AreaParentList row whose AreaParentId
                // contains, anywhere in its text, an area mapped to the logged-in user in
                // UserAreaMapping. The login id is concatenated into the SQL text.
                // rblSelection_SelectedIndexChanged repeats this query for index 0.
                Query = "select Pdistributor.DistributorId as DistributorId,Distributor from DistributorSalesEntrySettings join Pdistributor on ModuleType = 1 and PDistributor.DistributorId = DistributorSalesEntrySettings.DistributorId and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '"+Session["LoginId"]+"' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) order by Distributor";
                ddlDistCust.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlDistCust.DataTextField = "Distributor";
                ddlDistCust.DataValueField = "DistributorId";
                ddlDistCust.DataBind();

                // Adds a prompt at index 0, and btnDisplay_Click treats SelectedIndex 0 as no
                // choice. The prompt drops the last two characters of the label text. A label
                // shorter than two characters makes Substring throw, which the catch below reports
                // as a load error.
                ddlDistCust.Items.Insert(0, "Select " + lblDistCust.Text.Substring(0, lblDistCust.Text.Length - 2));

                // Months come from the pdate calendar table in MonthNameOrder. The Month value is
                // later passed to Convert.ToInt32 and pasted into date strings, so it must be a
                // whole number.
                Query = "select distinct Month,MonthName,MonthNameOrder from pdate order by MonthNameOrder";
                ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlMonth.DataTextField = "MonthName";
                ddlMonth.DataValueField = "Month";
                ddlMonth.DataBind();

                ddlMonth.Items.Insert(0, "Select Month");
                // Get current Month
                string strMonth = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Month from pdate where date =(SELECT CONVERT(char(10), GetDate(),126))");
                ddlMonth.SelectedValue = strMonth;

                // Offers only the years of the financial year (FYear) that contains today. Style
                // 120 cut to ten characters also yields yyyy-mm-dd, so this lookup and the month
                // lookup match pdate rows the same way.
                Query = "select distinct YEAR from PDate where FYear =(select distinct FYear from PDate where date = CONVERT(VARCHAR(10),GETDATE(),120)) order by year";
                ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlYear.DataTextField = "YEAR";
                ddlYear.DataValueField = "YEAR";
                ddlYear.DataBind();

                ddlYear.Items.Insert(0, "Select Year");
                // Get current Year
                string strYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct year from pdate where date = CONVERT(VARCHAR(10),GETDATE(),120)");
                ddlYear.SelectedValue = strYear;

                // Clears any grdSizeOnColumn data left from an earlier visit. This keeps the
                // postback branch below from rebuilding columns until a new display under that
                // layout stores fresh data.
                Session["dsSizeOnColumnData"] = null;
            }
            catch (Exception ex)
            {
                // Any failure ends the setup at that point and leaves the lists filled so far. The
                // user sees one generic message while the detail goes to the log.
                exp.WriteToLog("DistributorSalesEntryOnline page, Page_Load", ex.Message);
                lblError.Text = "Error while fetching Page load data";
            }
        }
        else
        {
            // Set only after a display under the "25" layout. When present, the columns added in
            // code are rebuilt from the cache on every postback, since they are not declared in
            // the markup.
            if (Session["dsSizeOnColumnData"] != null)
            {
                restore_columns();
            }
        }
    }
    /// <summary>
    /// Loads the settings row and the stock data for the chosen party and month, shows the grid the
    /// settings row selects, and binds it. It also resets the per-display session state: it
    /// replaces the sales dictionary and, under the "26" and "25" layouts, stores the data set for
    /// later handlers. This handler has no try block, so an exception from a query propagates out
    /// of it.
    /// </summary>
    protected void btnDisplay_Click(object sender, EventArgs e)
    {

        // Index 0 of each list is the inserted prompt, so all three lists must have a real entry
        // chosen.
        if (ddlDistCust.SelectedIndex > 0 && ddlYear.SelectedIndex > 0 && ddlMonth.SelectedIndex > 0)
        {
            // Index 0 of rblSelection reads DistributorSalesEntrySettings by DistributorId; any
            // other index reads RetailerSalesEntrySettings by CustomerId. Single quotes in the id
            // are doubled inside the literal.
            if (rblSelection.SelectedIndex == 0)
            {
                Query = "select * from DistributorSalesEntrySettings where DistributorId = '" + ddlDistCust.SelectedValue.ToString().Replace("'", "''") + "'";
            }
            else
            {
                Query = "select * from RetailerSalesEntrySettings where CustomerId = '" + ddlDistCust.SelectedValue.ToString().Replace("'", "''") + "'";
            }

            DataSet dsSetting = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            // Kept for later postbacks. Only Rows[0] is used, so at least one settings row is
            // required. Its columns are read by position: 4 decides whether sale or closing boxes
            // are typed into, 5 is the entry mode for cases and units, 6 chooses the PRODUCT or
            // SKU title, and 9 chooses the grid layout.
            Session["dsSetting"] = dsSetting;

            // Column 9 picks the grid. "24" shows grdSalesEntryAll bound to all returned rows at
            // once, "26" shows grdSalesEntryOne where items are added one row at a time, and "25"
            // shows grdSizeOnColumn with one column per size. Any other value leaves the
            // visibility from the previous display unchanged.
            if (dsSetting.Tables[0].Rows[0][9].ToString() == "24")
            {
                grdSalesEntryAll.Visible = true;
                grdSalesEntryOne.Visible = false;
                grdSizeOnColumn.Visible = false;
            }
            else if (dsSetting.Tables[0].Rows[0][9].ToString() == "26")
            {
                grdSalesEntryOne.Visible = true;
                grdSalesEntryAll.Visible = false;
                grdSizeOnColumn.Visible = false;
            }
            else if (dsSetting.Tables[0].Rows[0][9].ToString() == "25")
            {
                grdSizeOnColumn.Visible = true;
                grdSalesEntryOne.Visible = false;
                grdSalesEntryAll.Visible = false;
            }


            lblError.Text = "";
            lblMessage.Text = "";
            lblInfo.Text = "";
            // A fresh dictionary on each display keeps quantities typed for a previous party or
            // month out of the next save.
            Session["DicSalesData"] = new Dictionary<string, string>();

            String strDate;
            // Builds the month's first and last day as text from the raw list values. DaysInMonth
            // supplies the last day, so a 30-day month yields an end string ending in -30 and a
            // leap February one ending in -29. The month part keeps whatever zero padding the
            // Month values in pdate have.
            Int32 i = DateTime.DaysInMonth(Convert.ToInt32(ddlYear.SelectedValue), Convert.ToInt32(ddlMonth.SelectedValue));
            strDate = ddlYear.SelectedValue + "-" + ddlMonth.SelectedValue + "-01";
            String strToday = ddlYear.SelectedValue + "-" + ddlMonth.SelectedValue + "-" + i;

            if (rblSelection.SelectedIndex == 0)
            {
                // The arguments are login id, party id, first day, last day,
                // Session["SelDevision"] and a flag: '1' when listing for a distributor and '0'
                // for a customer. The two branches differ only in that flag.
                Query = "EXEC prFetchDistItemOpeningStock '" + Session["LoginId"] + "','" + ddlDistCust.SelectedValue.ToString().Replace("'", "''") + "','" + strDate + "','" + strToday + "','" + Session["SelDevision"] + "','1'";
            }
            else
            {
                Query = "EXEC prFetchDistItemOpeningStock '" + Session["LoginId"] + "','" + ddlDistCust.SelectedValue.ToString().Replace("'", "''") + "','" + strDate + "','" + strToday + "','" + Session["SelDevision"] + "','0'";
            }
            DataSet dsData = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            // Only a result with no tables counts as failure. An empty first table still binds and
            // turns on the save button.
            if (dsData.Tables.Count > 0)
            {
                if (dsSetting.Tables[0].Rows[0][9].ToString() == "24")
                {
                    // Under this layout the grid binds straight to the procedure result. Typed
                    // quantities reach the session dictionary through the two text-change
                    // handlers.
                    grdSalesEntryAll.DataSource = dsData;
                    grdSalesEntryAll.DataBind();
                }
                else if (dsSetting.Tables[0].Rows[0][9].ToString() == "26")
                {
                    // The grid starts with one placeholder row. The full result is kept in session
                    // so the item dropdowns and ddlItemBrand_SelectedIndexChanged can look up
                    // figures for each chosen item.
                    SetInitialRow(dsData.Tables[0]);
                    Session["dsData"] = dsData;
                }
                else if (dsSetting.Tables[0].Rows[0][9].ToString() == "25")
                {
                    // A blank row is appended before the columns are built and bound. Its cells
                    // are DBNull, which grdSizeOnColumn_RowDataBound reads as empty text, so it
                    // hides that row's text boxes. The table stored in session below is this same
                    // table, blank row included, and FillDictionary compares typed values against
                    // it to find changed cells.
                    DataRow drBlank = dsData.Tables[0].NewRow();
                    dsData.Tables[0].Rows.Add(drBlank);
                    CreateGridTemplete(dsData.Tables[0]);
                    grdSizeOnColumn.DataSource = dsData.Tables[0];
                    grdSizeOnColumn.DataBind();

                    // Keeps the column objects made by CreateGridTemplete, keyed by session id, so
                    // restore_columns can add the same fields back on later postbacks.
                    Cache["cols" + Session.SessionID] = grdSizeOnColumn.Columns;
                    Session["dsSizeOnColumnData"] = dsData;
                }
                btnSave.Visible = true;
                // Column 4 decides the hint: "13" says the grid takes sales and "14" says closing
                // stock. The same values decide which text boxes the row-binding and row-editing
                // code enables.
                if (dsSetting.Tables[0].Rows[0][4].ToString() == "13")
                {
                    lblInfo.Text = "N.B. : The above module accept Sales data";
                }
                else if (dsSetting.Tables[0].Rows[0][4].ToString() == "14")
                {
                    lblInfo.Text = "N.B. : The above module accept Closing Stock data";
                }
            }
            else
            {
                lblError.Text = "Error while fetching Data.";
                exp.WriteToLog("DistributorSalesEntryOnline page,btnDisplay_Click", "Procedure prFetchDistItemOpeningStock returns empty dataset");
            }
        }
        else
        {
            // Reuses the label text minus its last two characters, as the prompt item does, to
            // name the missing choice.
            string strDistCust = lblDistCust.Text.Substring(0, lblDistCust.Text.Length - 2);
            lblError.Text = "Please Select " + strDistCust + ",Month,Year to proceed.";
        }
    }
    // returns Closing stock in the grid
    protected void GridSalesTextBox_textchanged(object sender, EventArgs e)
    {
        // Runs when a sale text box in a row changes. It turns the typed cases and units into
        // units with the row's BPC, computes closing stock as opening plus purchases minus sale,
        // and writes it into the closing cells in the entry mode's format. Under the "24" layout
        // it also records the sale in the session dictionary. It finds its row through the sender,
        // so one handler serves every row.
        try
        {
            lblError.Text = "";
            DataSet dsSetting = (DataSet)Session["dsSetting"];
            String strEntryMode = dsSetting.Tables[0].Rows[0][5].ToString();

            // A text box inside a template field has its GridViewRow as naming container. That
            // gives access to the row's cells and sibling controls.
            GridViewRow row = (GridViewRow)((TextBox)sender).NamingContainer;

            int rowIndex = row.RowIndex;

            TextBox txtSaleCases = (TextBox)row.FindControl("txtSaleCases");
            TextBox txtSaleUnit = (TextBox)row.FindControl("txtSaleUnit");
            Label lblBPC = (Label)row.FindControl("lblBPC");

            // BPC multiplies every case figure into units below. A non-numeric label fails here,
            // and a BPC of zero makes the later divisions throw; both end in the catch below.
            Int32 intBPC = Convert.ToInt32(lblBPC.Text);
            // Blank boxes are written back as 0, so the conversion does not fail and the user sees
            // the value that was used.
            if (txtSaleCases.Text == "")
            {
                txtSaleCases.Text = "0";
            }
            if (txtSaleUnit.Text == "")
            {
                txtSaleUnit.Text = "0";
            }
            // Sale in units: with BPC 12, 1 case and 3 units give 1 × 12 + 3 = 15.
            decimal decSaleQty = Convert.ToDecimal(txtSaleCases.Text) * intBPC + Convert.ToDecimal(txtSaleUnit.Text);

            Label lblID = (Label)row.FindControl("lblID");

            decimal decOpeningStockCases;
            // Cells 2 to 5 hold opening cases, opening units, purchase cases and purchase units as
            // rendered text. An empty cell counts as zero.
            if (row.Cells[2].Text == "")
            {
                decOpeningStockCases = 0;
            }
            else
            {
                decOpeningStockCases = Convert.ToDecimal(row.Cells[2].Text);
            }
            decimal decOpeningStockUnit;
            if (row.Cells[3].Text == "")
            {
                decOpeningStockUnit = 0;
            }
            else
            {
                decOpeningStockUnit = Convert.ToDecimal(row.Cells[3].Text);
            }
            decimal decPurchasesCases;
            if (row.Cells[4].Text == "")
            {
                decPurchasesCases = 0;
            }
            else
            {
                decPurchasesCases = Convert.ToDecimal(row.Cells[4].Text);
            }
            decimal decPurchasesUnit;
            if (row.Cells[5].Text == "")
            {
                decPurchasesUnit = 0;
            }
            else
            {
                decPurchasesUnit = Convert.ToDecimal(row.Cells[5].Text);
            }
            // Closing stock in units. Continuing the example with opening 2 cases 5 units and
            // purchases 1 case 0 units: 2 × 12 + 5 + 1 × 12 + 0 − 15 = 26.
            decimal decTotal = decOpeningStockCases * intBPC + decOpeningStockUnit + ((decPurchasesCases * intBPC) + decPurchasesUnit) - decSaleQty;

            // Mode "15" writes closing as a case count that may be fractional (26 / 12 = 2.1666…).
            // Mode "16" splits it into whole cases in cell 14 and leftover units in cell 15 (2 and
            // 2). Mode "17" writes the plain unit total into cell 15 (26). Any other mode value
            // leaves the cells unchanged.
            if (strEntryMode == "15")
            {
                row.Cells[14].Text = Convert.ToString(decTotal / intBPC);
            }
            else if (strEntryMode == "16")
            {
                row.Cells[14].Text = Convert.ToString(Math.Floor(decTotal / intBPC));
                row.Cells[15].Text = Convert.ToString(Math.Floor(decTotal % intBPC));
            }
            else if (strEntryMode == "17")
            {
                row.Cells[15].Text = Convert.ToString(decTotal);
            }

            // Only the "24" layout collects quantities as they are typed. The other layouts
            // rebuild the dictionary from the grid in FillDictionary at save time.
            if (dsSetting.Tables[0].Rows[0][9].ToString() == "24")
            {
                // The dictionary is fetched from session because this page object is new on each
                // postback. A second edit of the same row overwrites the first value under that
                // row's lblID key.
                DicSalesData = (Dictionary<string, string>)Session["DicSalesData"];
                if (DicSalesData.ContainsKey(lblID.Text))
                {
                    DicSalesData[lblID.Text] = Convert.ToString(decSaleQty);
                }
                else
                {
                    DicSalesData.Add(lblID.Text, Convert.ToString(decSaleQty));
                }
                Session["DicSalesData"] = DicSalesData;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, GridSalesTextBox_textchanged", ex.Message);
            lblError.Text = "Error while calculating Closing Stock";
        }

    }
    //returns sales in the grid
    protected void GridClosingTextBox_textchanged(object sender, EventArgs e)
    {
        // Mirror of the sale handler for rows where closing stock is typed. It derives the sale as
        // opening plus purchases minus closing and writes it into sale cells 8 and 9. The sale,
        // not the closing figure, goes into the session dictionary, because the save methods store
        // sales.
        try
        {
            lblError.Text = "";
            DataSet dsSetting = (DataSet)Session["dsSetting"];

            String strEntryMode = dsSetting.Tables[0].Rows[0][5].ToString();

            GridViewRow row = (GridViewRow)((TextBox)sender).NamingContainer;
            int rowIndex = row.RowIndex;

            TextBox txtClosingCases = (TextBox)row.FindControl("txtClosingCases");
            TextBox txtClosingUnit = (TextBox)row.FindControl("txtClosingUnit");
            Label lblBPC = (Label)row.FindControl("lblBPC");

            Int32 intBPC = Convert.ToInt32(lblBPC.Text);
            // Blank closing boxes are replaced with 0 before conversion, as in the sale handler.
            if (txtClosingCases.Text == "")
            {
                txtClosingCases.Text = "0";
            }
            if (txtClosingUnit.Text == "")
            {
                txtClosingUnit.Text = "0";
            }
            decimal decClosingQty = Convert.ToDecimal(txtClosingCases.Text) * intBPC + Convert.ToDecimal(txtClosingUnit.Text);

            Label lblID = (Label)row.FindControl("lblID");

            // Here an empty cell is not mapped to zero. Convert.ToDecimal throws on it, and the
            // catch below shows the error label.
            decimal decOpeningCases = Convert.ToDecimal(row.Cells[2].Text);
            decimal decOpeningUnit = Convert.ToDecimal(row.Cells[3].Text);
            decimal decPurchasesCase = Convert.ToDecimal(row.Cells[4].Text);
            decimal decPurchasesUnit = Convert.ToDecimal(row.Cells[5].Text);
            // Worked example: BPC 12, opening 2 cases 5 units, purchases 1 case, and closing 2
            // cases 2 units (26 units) give 24 + 5 + 12 − 26 = 15 units sold.
            decimal decSaleQty = decOpeningCases * intBPC + decOpeningUnit + ((decPurchasesCase * intBPC) + decPurchasesUnit) - decClosingQty;

            // Same format rules as the sale handler, but into cells 8 and 9. For 15 units with BPC
            // 12, mode "15" gives 1.25, mode "16" gives 1 and 3, and mode "17" gives 15 in cell 9.
            if (strEntryMode == "15")
            {
                row.Cells[8].Text = Convert.ToString(decSaleQty / intBPC);
            }
            else if (strEntryMode == "16")
            {
                row.Cells[8].Text = Convert.ToString(Math.Floor(decSaleQty / intBPC));
                row.Cells[9].Text = Convert.ToString(Math.Floor(decSaleQty % intBPC));
            }
            else if (strEntryMode == "17")
            {
                row.Cells[9].Text = Convert.ToString(decSaleQty);
            }

            if (dsSetting.Tables[0].Rows[0][9].ToString() == "24")
            {
                DicSalesData = (Dictionary<string, string>)Session["DicSalesData"];
                if (DicSalesData.ContainsKey(lblID.Text))
                {
                    DicSalesData[lblID.Text] = Convert.ToString(decSaleQty);
                }
                else
                {
                    DicSalesData.Add(lblID.Text, Convert.ToString(decSaleQty));
                }
                Session["DicSalesData"] = DicSalesData;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, GridClosingTextBox_textchanged", ex.Message);
            lblError.Text = "Error while calculating Sales from closing stock";
        }
    }
    protected void btnAddNewRow_Click(object sender, EventArgs e)
    {
        // Adds a placeholder row to grdSalesEntryOne and hides the footer's add button.
        // ddlItemBrand_SelectedIndexChanged shows the button again once an item is picked, so the
        // button adds a new row only after the last one has an item.
        AddNewRowToGrid();
        ImageButton btnSubmit = (ImageButton)grdSalesEntryOne.FooterRow.FindControl("btnAddNewRow");
        btnSubmit.Visible = false;
    }
    protected void Gridview2_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Formats grdSalesEntryAll. On the header row it sets the item column title and which of
        // columns 2 to 15 are visible; on data rows it right-aligns cells that look numeric.
        // Settings column 6 equal to "19" titles the item column PRODUCT, and any other value
        // gives SKU.
        try
        {
            lblError.Text = "";
            lblMessage.Text = "";
            DataSet dsSetting = (DataSet)Session["dsSetting"];

            if (dsSetting.Tables[0].Rows.Count > 0)
            {
                String strDivision = dsSetting.Tables[0].Rows[0][6].ToString();
                String strEntryMode = dsSetting.Tables[0].Rows[0][5].ToString();

                if (e.Row.RowType == DataControlRowType.Header)
                {
                    if (strDivision == "19")
                    {
                        grdSalesEntryAll.Columns[1].HeaderText = "PRODUCT";
                    }
                    else
                    {
                        grdSalesEntryAll.Columns[1].HeaderText = "SKU";
                    }

                    // Columns come in case/unit pairs: 2–3 opening, 4–5 purchases, 6–7 typed sale,
                    // 8–9 derived sale, 10–11 transit, 12–13 typed closing, 14–15 derived closing.
                    // With column 4 equal to "13" the typed-sale and derived-closing pairs show;
                    // with "14" the derived-sale and typed-closing pairs show. Mode "15" shows
                    // each shown pair's case column, "17" its unit column, and "16" both.
                    if (dsSetting.Tables[0].Rows[0][4].ToString() == "13")
                    {
                        if (strEntryMode == "15")
                        {
                            grdSalesEntryAll.Columns[2].Visible = true;
                            grdSalesEntryAll.Columns[3].Visible = false;
                            grdSalesEntryAll.Columns[4].Visible = true;
                            grdSalesEntryAll.Columns[5].Visible = false;
                            grdSalesEntryAll.Columns[6].Visible = true;
                            grdSalesEntryAll.Columns[7].Visible = false;
                            grdSalesEntryAll.Columns[8].Visible = false;
                            grdSalesEntryAll.Columns[9].Visible = false;
                            grdSalesEntryAll.Columns[10].Visible = true;
                            grdSalesEntryAll.Columns[11].Visible = false;
                            grdSalesEntryAll.Columns[12].Visible = false;
                            grdSalesEntryAll.Columns[13].Visible = false;
                            grdSalesEntryAll.Columns[14].Visible = true;
                            grdSalesEntryAll.Columns[15].Visible = false;
                        }
                        else if (strEntryMode == "16")
                        {
                            grdSalesEntryAll.Columns[2].Visible = true;
                            grdSalesEntryAll.Columns[3].Visible = true;
                            grdSalesEntryAll.Columns[4].Visible = true;
                            grdSalesEntryAll.Columns[5].Visible = true;
                            grdSalesEntryAll.Columns[6].Visible = true;
                            grdSalesEntryAll.Columns[7].Visible = true;
                            grdSalesEntryAll.Columns[8].Visible = false;
                            grdSalesEntryAll.Columns[9].Visible = false;
                            grdSalesEntryAll.Columns[10].Visible = true;
                            grdSalesEntryAll.Columns[11].Visible = true;
                            grdSalesEntryAll.Columns[12].Visible = false;
                            grdSalesEntryAll.Columns[13].Visible = false;
                            grdSalesEntryAll.Columns[14].Visible = true;
                            grdSalesEntryAll.Columns[15].Visible = true;
                        }
                        else if (strEntryMode == "17")
                        {
                            grdSalesEntryAll.Columns[2].Visible = false;
                            grdSalesEntryAll.Columns[3].Visible = true;
                            grdSalesEntryAll.Columns[4].Visible = false;
                            grdSalesEntryAll.Columns[5].Visible = true;
                            grdSalesEntryAll.Columns[6].Visible = false;
                            grdSalesEntryAll.Columns[7].Visible = true;
                            grdSalesEntryAll.Columns[8].Visible = false;
                            grdSalesEntryAll.Columns[9].Visible = false;
                            grdSalesEntryAll.Columns[10].Visible = false;
                            grdSalesEntryAll.Columns[11].Visible = true;
                            grdSalesEntryAll.Columns[12].Visible = false;
                            grdSalesEntryAll.Columns[13].Visible = false;
                            grdSalesEntryAll.Columns[14].Visible = false;
                            grdSalesEntryAll.Columns[15].Visible = true;
                        }
                    }
                    else if (dsSetting.Tables[0].Rows[0][4].ToString() == "14")
                    {
                        if (strEntryMode == "15")
                        {
                            grdSalesEntryAll.Columns[2].Visible = true;
                            grdSalesEntryAll.Columns[3].Visible = false;
                            grdSalesEntryAll.Columns[4].Visible = true;
                            grdSalesEntryAll.Columns[5].Visible = false;
                            grdSalesEntryAll.Columns[6].Visible = false;
                            grdSalesEntryAll.Columns[7].Visible = false;
                            grdSalesEntryAll.Columns[8].Visible = true;
                            grdSalesEntryAll.Columns[9].Visible = false;
                            grdSalesEntryAll.Columns[10].Visible = true;
                            grdSalesEntryAll.Columns[11].Visible = false;
                            grdSalesEntryAll.Columns[12].Visible = true;
                            grdSalesEntryAll.Columns[13].Visible = false;
                            grdSalesEntryAll.Columns[14].Visible = false;
                            grdSalesEntryAll.Columns[15].Visible = false;
                        }
                        else if (strEntryMode == "16")
                        {
                            grdSalesEntryAll.Columns[2].Visible = true;
                            grdSalesEntryAll.Columns[3].Visible = true;
                            grdSalesEntryAll.Columns[4].Visible = true;
                            grdSalesEntryAll.Columns[5].Visible = true;
                            grdSalesEntryAll.Columns[6].Visible = false;
                            grdSalesEntryAll.Columns[7].Visible = false;
                            grdSalesEntryAll.Columns[8].Visible = true;
                            grdSalesEntryAll.Columns[9].Visible = true;
                            grdSalesEntryAll.Columns[10].Visible = true;
                            grdSalesEntryAll.Columns[11].Visible = true;
                            grdSalesEntryAll.Columns[12].Visible = true;
                            grdSalesEntryAll.Columns[13].Visible = true;
                            grdSalesEntryAll.Columns[14].Visible = false;
                            grdSalesEntryAll.Columns[15].Visible = false;
                        }
                        else if (strEntryMode == "17")
                        {
                            grdSalesEntryAll.Columns[2].Visible = false;
                            grdSalesEntryAll.Columns[3].Visible = true;
                            grdSalesEntryAll.Columns[4].Visible = false;
                            grdSalesEntryAll.Columns[5].Visible = true;
                            grdSalesEntryAll.Columns[6].Visible = false;
                            grdSalesEntryAll.Columns[7].Visible = false;
                            grdSalesEntryAll.Columns[8].Visible = false;
                            grdSalesEntryAll.Columns[9].Visible = true;
                            grdSalesEntryAll.Columns[10].Visible = false;
                            grdSalesEntryAll.Columns[11].Visible = true;
                            grdSalesEntryAll.Columns[12].Visible = false;
                            grdSalesEntryAll.Columns[13].Visible = true;
                            grdSalesEntryAll.Columns[14].Visible = false;
                            grdSalesEntryAll.Columns[15].Visible = false;
                        }
                    }
                }

                // Right-aligns cells whose trimmed text holds only digits, commas, dots and minus
                // signs. The pattern also matches zero characters, so empty cells, including
                // template cells that render controls rather than text, are right-aligned too.
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    for (int i = 0; i < e.Row.Cells.Count; i++)
                    {
                        if (Regex.IsMatch(e.Row.Cells[i].Text.Trim(), @"^[0-9,.-]*$"))
                        {
                            e.Row.Cells[i].HorizontalAlign = HorizontalAlign.Right;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, Gridview2_RowDataBound", ex.Message);
            lblError.Text = "Error while Binding data";
        }
    }
    /// <summary>
    /// Gathers the quantities and writes them for the chosen party. The settings row is read again
    /// from the database, not from session. Under the "24" layout the quantities come from the
    /// dictionary filled while typing; otherwise FillDictionary builds them from the grid.
    /// Distributors go to SaveSecondarySales and customers to SaveTertiarySales, and each returns
    /// false if any item failed.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        Boolean blnSaveStatus = true;

        try
        {
            lblError.Text = "";
            lblMessage.Text = "";
            lblInfo.Text = "";
            if (rblSelection.SelectedIndex == 0)
            {
                Query = "select * from DistributorSalesEntrySettings where DistributorId = '" + ddlDistCust.SelectedValue.ToString().Replace("'", "''") + "'";
            }
            else
            {
                Query = "select * from RetailerSalesEntrySettings where CustomerId = '" + ddlDistCust.SelectedValue.ToString().Replace("'", "''") + "'";
            }

            DataSet dsSetting = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            // An empty settings result is reported by the party's name instead of being saved.
            if (dsSetting.Tables[0].Rows.Count > 0)
            {
                if (dsSetting.Tables[0].Rows[0][9].ToString() == "24")
                {
                    DicSalesData = (Dictionary<string, string>)Session["DicSalesData"];
                }
                else
                {
                    DicSalesData = FillDictionary();
                }

                if (rblSelection.SelectedIndex == 0)
                {
                    blnSaveStatus = SaveSecondarySales(DicSalesData, dsSetting);
                }
                else
                {
                    blnSaveStatus = SaveTertiarySales(DicSalesData, dsSetting);
                }

                // One failed item turns the whole result into the error message. Items saved
                // before and after it stay committed, since each item has its own transaction.
                if (blnSaveStatus)
                {
                    lblMessage.Text = "Record Saved Succesfully.";
                }
                else
                {
                    lblError.Text = "Error while saving data.";
                }
            }
            else
            {
                lblError.Text = "Settings for " + ddlDistCust.SelectedItem.ToString() + " is unavailable.";
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, btnSave_Click", ex.Message);
            // The failing step's message and the last SQL text assigned are both logged.
            exp.WriteToLog("Error in Query", Query);
            lblError.Text = "Error while saving data.";
        }

        // Runs after success and failure alike. Hiding the save button and all three grids means
        // the user has to display again before editing further.
        btnSave.Visible = false;
        grdSalesEntryAll.Visible = false;
        grdSalesEntryOne.Visible = false;
        grdSizeOnColumn.Visible = false;
    }

    private Boolean SaveSecondarySales(Dictionary<string, string> DicSalesData, DataSet dsSetting)
    {
        // Writes each dictionary entry for the selected distributor. For each entry it resolves
        // the item id and the distributor's customer id, then looks for a live MANUALSALESENTRY
        // row (IsDelete = 0) on the month's last day. It then leaves that row, replaces it, or
        // inserts a new MANUALSALESENTRY and SALES pair. Each entry has its own try, transaction
        // and open/close of the shared connection, so one failure marks the result false and the
        // loop carries on.
        Boolean blnSaveStatus = true;
        String strItemId = "";
        String strVoucherNumber;
        OdbcTransaction tran = null;
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmdObj = new OdbcCommand();

        String strQtyDistid;
        string saleQty;

        // The distributor id is quote-escaped once and reused in every statement below.
        strQtyDistid = ddlDistCust.SelectedValue.ToString().Replace("'", "''");

        foreach (KeyValuePair<string, string> pair in DicSalesData)
        {
            try
            {


                saleQty = pair.Value;

                // Get sku/brand item id from PItem
                if (dsSetting.Tables[0].Rows[0][6].ToString() == "19")
                {
                    // When column 6 is "19" the key is a brand id, and the first PItem row found
                    // for that brand supplies the item id. TOP 1 has no ORDER BY, so with several
                    // items per brand the database picks which one. The id is left-padded with
                    // zeros to 15 characters, so 123 becomes 000000000000123.
                    String strBrand = pair.Key;
                    // Get sku/brand item id from PItem
                    Query = "select top 1 ItemId from PItem where BRANDID = '" + strBrand + "'";
                    strItemId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    strItemId = strItemId.PadLeft(15, '0');
                }
                else
                {
                    // Otherwise the key is used as the item id as it stands.
                    strItemId = pair.Key;
                }

                // Get customer vendor id
                Query = "select UnkCustomerId from PDistributor where DistributorId = '" + strQtyDistid + "'";
                // The distributor's UnkCustomerId is stored as CustomerId in both tables.
                String strCustomerId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                String strDay;

                // Every quantity for the month is dated on its last day; with 31 days the string
                // ends in -31.
                Int32 intVoucherDays = DateTime.DaysInMonth(Convert.ToInt32(ddlYear.SelectedValue), Convert.ToInt32(ddlMonth.SelectedValue));
                strDay = ddlYear.SelectedValue + "-" + ddlMonth.SelectedValue + "-" + intVoucherDays;

                // Get record is table corresponding to voucher date, Sales VoucherNumber, Distributorid, Retailerid and SKU
                Query = "select * from MANUALSALESENTRY where DistributorId = '" + strQtyDistid + "' and VoucherDate ='" + strDay + "' and CustomerId = '" + strCustomerId + "' and ItemId = '" + strItemId + "' and IsDelete = 0";
                // Finds the live row for this distributor, customer, item and date. Only its first
                // row is used: column 0 is the id that also serves as voucher number, and column 6
                // is the stored quantity.
                DataSet dsRec = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                if (dsRec.Tables[0].Rows.Count > 0)  // if record exists
                {
                    // Need to delete record from MANUALSALESENTRY and Sales table so do initial entry to ManualSalesEntry Table corresponding to Changed Quantity
                    if (Convert.ToDecimal(saleQty) != Convert.ToDecimal(dsRec.Tables[0].Rows[0][6].ToString()))
                    {
                        // Reached only when the typed quantity differs from the stored one; an
                        // unchanged quantity writes nothing. The existing manual row is
                        // soft-deleted and the matching SALES row deleted. If the new quantity is
                        // above zero, both rows are inserted again under the old voucher number; a
                        // new quantity of zero leaves only the deletions. Example: stored 15 and
                        // typed 20 remove the 15 rows and add rows with 20.
                        con.Open();
                        cmdObj.Connection = con;
                        tran = con.BeginTransaction();

                        // saleQty holds the stored quantity for now, so the UPDATE matches on it
                        // and the audit lines record the old value. It is set back to the typed
                        // value before the inserts.
                        saleQty = dsRec.Tables[0].Rows[0][6].ToString();
                        strVoucherNumber = dsRec.Tables[0].Rows[0][0].ToString();

                        // The row is marked deleted with a timestamp rather than removed. The
                        // WHERE clause pins it by id and stored quantity as well as by the lookup
                        // fields.
                        Query = "Update MANUALSALESENTRY set IsDelete = 1,DeleteDate = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where DistributorId = '" + strQtyDistid + "' and VoucherDate ='" + strDay + "' and CustomerId = '" + strCustomerId + "' and ItemId = '" + strItemId + "' and id = " + strVoucherNumber + " and SaleQuantity = " + saleQty + "";
                        cmdObj.Transaction = tran;
                        cmdObj.CommandText = Query;
                        cmdObj.CommandTimeout = 0;
                        cmdObj.ExecuteNonQuery();

                        // The audit calls receive the connection string, not this transaction
                        // object.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                            "Distributor Sales Entry Online: Update MANUALSALESENTRY Isdelete = 1 for DistributorId:" + strQtyDistid + ",Customerid : " + strCustomerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // The SALES row has no delete flag, so it is removed outright, matched by
                        // the same fields plus the voucher number.
                        Query = "Delete from SALES where DistributorId = '" + strQtyDistid + "' and VoucherDate ='" + strDay + "' and CustomerId = '" + strCustomerId + "' and ItemId = '" + strItemId + "' and VoucherNumber = '" + strVoucherNumber + "'";
                        cmdObj.Transaction = tran;
                        cmdObj.CommandText = Query;
                        cmdObj.CommandTimeout = 0;
                        cmdObj.ExecuteNonQuery();

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                           "Distributor Sales Entry Online: Delete from Sales for DistributorId:" + strQtyDistid + ",Customerid : " + strCustomerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // if record already exists and quantity is different new record inserted into db with the new quantity
                        saleQty = pair.Value;
                        if ( Convert.ToDecimal(saleQty) > 0)
                        {
                            // Values are positional, so they must follow MANUALSALESENTRY's column
                            // order. The old id fills the first and third values, followed by
                            // distributor, date, customer, item, quantity, fixed defaults, a
                            // creation timestamp and getdate().
                            Query = "Insert into MANUALSALESENTRY values(" + strVoucherNumber + ",'" + strQtyDistid + "','" + strVoucherNumber + "','"
                                     + Convert.ToDateTime(strDay).ToString("yyyy-MM-dd HH:mm:ss") + "','" + strCustomerId + "','" + strItemId + "'," + saleQty
                                     + ",0,'','','','',0.0,'','"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +"',0,'','0',getdate())";
                            cmdObj.Transaction = tran;
                            cmdObj.CommandText = Query;
                            cmdObj.CommandTimeout = 0;
                            cmdObj.ExecuteNonQuery();
                             areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                     "Distributor Sales Entry Online : Inserted new record in MANUALSALESENTRY with DistributorId:" + strQtyDistid + ",Customerid : " + strCustomerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // SALES takes the same core values without the id and the trailing
                            // flags, so its column order must match too.
                            Query = "Insert into SALES values('" + strQtyDistid + "','" + strVoucherNumber + "','" + Convert.ToDateTime(strDay).ToString("yyyy-MM-dd HH:mm:ss") + "','" + strCustomerId
                           + "','" + strItemId + "'," + saleQty + ",0,'','','','',0.0,'','"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"')";
                            cmdObj.Transaction = tran;
                            cmdObj.CommandText = Query;
                            cmdObj.CommandTimeout = 0;
                            cmdObj.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                              "Distributor Sales Entry Online : Inserted new record in SALES with DistributorId:" + strQtyDistid + ",Customerid : " + strCustomerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        }
                        // The commit covers the update, the delete and the optional inserts
                        // together; the audit rows are written separately.
                        tran.Commit();                      

                        con.Close();
                    }
                }
                else // no record exits in table
                {
                    // Get voucher number for MANUALSALESENTRY
                    Query = "select MAX(ID) from MANUALSALESENTRY";
                    // A new entry takes the value GetIntID returns for MAX(ID) as both row id and
                    // voucher number. This branch inserts whatever quantity the dictionary holds,
                    // zero included.
                    Int32 intVoucherNumber = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], Query,false);
                    con.Open();
                    cmdObj.Connection = con;
                    tran = con.BeginTransaction();

                    Query = "Insert into MANUALSALESENTRY values(" + intVoucherNumber + ",'" + strQtyDistid + "','" + intVoucherNumber + "','"
                                     + Convert.ToDateTime(strDay).ToString("yyyy-MM-dd HH:mm:ss") + "','" + strCustomerId + "','" + strItemId + "'," + saleQty + ",0,'','','','',0.0,'','"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"',0,'','0',getdate())";
                    cmdObj.Transaction = tran;
                    cmdObj.CommandText = Query;
                    cmdObj.CommandTimeout = 0;
                    cmdObj.ExecuteNonQuery();

                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                    "Distributor Sales Entry Online: Inserted new record in MANUALSALESENTRY with DistributorId:" + strQtyDistid + ",Customerid : " + strCustomerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    Query = "Insert into SALES values('" + strQtyDistid + "','" + intVoucherNumber + "','" + Convert.ToDateTime(strDay).ToString("yyyy-MM-dd HH:mm:ss") + "','" + strCustomerId
                        + "','" + strItemId + "'," + saleQty + ",0,'','','','',0.0,'','"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"')";
                    cmdObj.Transaction = tran;
                    cmdObj.CommandText = Query;
                    cmdObj.CommandTimeout = 0;
                    cmdObj.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                       "Distributor Sales Entry Online: Inserted new record in SALES with DistributorId:" + strQtyDistid + ",Customerid : " + strCustomerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));                   
                    
                    tran.Commit();                    

                    con.Close();
                }


            }
            catch (Exception ex)
            {
                // If a transaction was begun, its uncommitted statements are undone. The message
                // and last SQL text are logged and the result is marked failed; the loop then goes
                // on with the next entry.
                if (tran != null)
                {
                    tran.Rollback();
                }
                exp.WriteToLog("DistributorSalesEntryOnline page, SaveSecondarySales function", ex.Message);
                exp.WriteToLog("Error in Query", Query);
                blnSaveStatus = false;
            }
            finally
            {
                // new OdbcConnection object is open before class end so it is checked for close
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    
        return blnSaveStatus;
    }
    private Boolean SaveTertiarySales(Dictionary<string, string> DicSalesData, DataSet dsSetting)
    {
        // Customer version of the save. Rows live in RETAILSALES, keyed by customer, item and the
        // month's last day, with no delete flag. A changed quantity copies the stored row into
        // RETAILSALES_Backup, deletes it, and inserts the new quantity only when above zero. A new
        // entry is inserted only when above zero, and only then is a transaction opened.
        Boolean blnSaveStatus = true;
        String strItemId = "";
        OdbcTransaction tran = null;
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmdObj = new OdbcCommand();

        String strRetailerId;
        string saleQty;
        // The customer id from the list is quote-escaped once and used as CustomerId in every
        // statement.
        strRetailerId = ddlDistCust.SelectedValue.ToString().Replace("'", "''");
        // Get Record from batabase if record exists then make changes in Sales and delete previous row.

        foreach (KeyValuePair<string, string> pair in DicSalesData)
        {
            try
            {
                saleQty = pair.Value;

                // Get sku/brand item id from PItem
                if (dsSetting.Tables[0].Rows[0][6].ToString() == "19")
                {
                    // Brand keys resolve to the first PItem item of that brand, zero-padded to 15
                    // characters, as in SaveSecondarySales.
                    String strBrand = pair.Key;
                    // Get sku/brand item id from PItem
                    Query = "select top 1 ItemId from PItem where BRANDID = '" + strBrand + "'";
                    strItemId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    strItemId = strItemId.PadLeft(15, '0');
                }
                else
                {
                    strItemId = pair.Key;
                }

                String strDay;
                Int32 intVoucherDays = DateTime.DaysInMonth(Convert.ToInt32(ddlYear.SelectedValue), Convert.ToInt32(ddlMonth.SelectedValue));
              
                
                // All quantities are dated on the selected month's last day, built the same way as
                // in SaveSecondarySales.
                strDay = ddlYear.SelectedValue + "-" + ddlMonth.SelectedValue + "-" + intVoucherDays;
                // Get record is table corresponding to voucher date, Sales VoucherNumber, Distributorid, Retailerid and SKU

                Query = "select * from RETAILSALES where CustomerId = '" + strRetailerId + "' and VoucherDate ='" + strDay + "' and ItemId = '" + strItemId + "'";
                // Column 3 of the first matching row is read as the stored quantity. Column 4 is
                // the timestamp copied into the backup row.
                DataSet dsRec = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                if (dsRec.Tables[0].Rows.Count > 0)  // if record exists
                {
                    // If present record has different quantity than quantity present in database then sales is delted and voucher detail is backup
                    if (Convert.ToDecimal(saleQty) != Convert.ToDecimal(dsRec.Tables[0].Rows[0][3].ToString()))
                    {
                        con.Open();
                        cmdObj.Connection = con;
                        tran = con.BeginTransaction();

                        // saleQty holds the stored quantity for the backup insert, the delete
                        // condition and the audit text, and is then replaced by the typed value.
                        saleQty = dsRec.Tables[0].Rows[0][3].ToString();

                        // The backup keeps customer, date, item, the old quantity, the old row's
                        // timestamp and the time of this change.
                        Query = "Insert into RETAILSALES_Backup values('" + strRetailerId + "','" + Convert.ToDateTime(strDay).ToString("yyyy-MM-dd HH:mm:ss") + "','" + strItemId + "'," + saleQty
                            + ",'" + Convert.ToDateTime(dsRec.Tables[0].Rows[0][4].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                        cmdObj.Transaction = tran;
                        cmdObj.CommandText = Query;
                        cmdObj.CommandTimeout = 0;
                        cmdObj.ExecuteNonQuery();

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                            "Retailer Sales Entry Online: Insert into RETAILSALES_Backup Customerid : " + strRetailerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // The delete also matches on quantity, so every row for this customer,
                        // date and item that carries the stored quantity is removed.
                        Query = "Delete from RETAILSALES where CustomerId = '" + strRetailerId + "' and VoucherDate ='" + strDay + "' and ItemId = '" + strItemId + "' and SaleQuantity=" + saleQty + "";
                        cmdObj.Transaction = tran;
                        cmdObj.CommandText = Query;
                        cmdObj.CommandTimeout = 0;
                        cmdObj.ExecuteNonQuery();

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                           "Retailer Sales Entry Online: Delete from RETAILSALES for Customerid : " + strRetailerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        saleQty = pair.Value;

                        // if Sale quantity is 0 no need to insert then just commit transaction
                        if (Convert.ToDecimal(saleQty) > 0)
                        {
                            Query = "Insert into RETAILSALES values('" + strRetailerId + "','" + Convert.ToDateTime(strDay).ToString("yyyy-MM-dd HH:mm:ss") + "','" + strItemId + "'," + saleQty
                                + ",'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                            cmdObj.Transaction = tran;
                            cmdObj.CommandText = Query;
                            cmdObj.CommandTimeout = 0;
                            cmdObj.ExecuteNonQuery();

                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                    "Retailer Sales Entry Online : Inserted new record in RETAILSALES with Customerid : " + strRetailerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                        // With a new quantity of zero, the commit covers only the backup and the
                        // delete.
                        tran.Commit();                      

                        con.Close();
                    }
                }
                else  // Insert new data
                {
                    saleQty = pair.Value;

                    // if Sale quantity is 0 no need to insert
                    if (Convert.ToDecimal(saleQty) > 0)
                    {

                        // The connection and transaction are opened only when a row will be
                        // written.
                        con.Open();
                        cmdObj.Connection = con;
                        tran = con.BeginTransaction();

                        Query = "Insert into RETAILSALES values('" + strRetailerId + "','" + Convert.ToDateTime(strDay).ToString("yyyy-MM-dd HH:mm:ss") + "','" + strItemId + "'," + saleQty
                            + ",'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                        cmdObj.Transaction = tran;
                        cmdObj.CommandText = Query;
                        cmdObj.CommandTimeout = 0;
                        cmdObj.ExecuteNonQuery();

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                   "Retailer Sales Entry Online : Inserted new record in RETAILSALES with Customerid : " + strRetailerId + ",ItemId: " + strItemId + ",Voucherdate : " + strDay + " and SaleQty: " + saleQty + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        tran.Commit();                    

                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Same per-entry failure handling as SaveSecondarySales: undo, log, mark failed,
                // and continue with the next entry.
                if (tran != null)
                {
                    tran.Rollback();
                }
                exp.WriteToLog("DistributorSalesEntryOnline page, SaveTertiarySales function", ex.Message);
                exp.WriteToLog("Error in Query", Query);
                blnSaveStatus = false;
            }
            finally
            {
                // new OdbcConnection object is open before class end so it is checked for close
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

        return blnSaveStatus;
    }
    /// ======================================================
    /// Sale Entry one row at a time
    /// ======================================================
    protected void grdSalesEntryOne_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Formats grdSalesEntryOne with the same rules Gridview2_RowDataBound uses for
        // grdSalesEntryAll. Settings column 6 sets the item column title, column 4 and the entry
        // mode set which case/unit pairs are visible, and numeric-looking data cells are
        // right-aligned. The two grids therefore need the same column order, with pairs from 2–3
        // through 14–15.
        try
        {
            lblError.Text = "";
            lblMessage.Text = "";

            DataSet dsSetting = (DataSet)Session["dsSetting"];

            if (dsSetting.Tables[0].Rows.Count > 0)
            {
                String strDivision = dsSetting.Tables[0].Rows[0][6].ToString();
                String strEntryMode = dsSetting.Tables[0].Rows[0][5].ToString();

                if (e.Row.RowType == DataControlRowType.Header)
                {
                    if (strDivision == "19")
                    {
                        grdSalesEntryOne.Columns[1].HeaderText = "PRODUCT";
                    }
                    else
                    {
                        grdSalesEntryOne.Columns[1].HeaderText = "SKU";
                    }

                    if (dsSetting.Tables[0].Rows[0][4].ToString() == "13")
                    {
                        if (strEntryMode == "15")
                        {
                            grdSalesEntryOne.Columns[2].Visible = true;
                            grdSalesEntryOne.Columns[3].Visible = false;
                            grdSalesEntryOne.Columns[4].Visible = true;
                            grdSalesEntryOne.Columns[5].Visible = false;
                            grdSalesEntryOne.Columns[6].Visible = true;
                            grdSalesEntryOne.Columns[7].Visible = false;
                            grdSalesEntryOne.Columns[8].Visible = false;
                            grdSalesEntryOne.Columns[9].Visible = false;
                            grdSalesEntryOne.Columns[10].Visible = true;
                            grdSalesEntryOne.Columns[11].Visible = false;
                            grdSalesEntryOne.Columns[12].Visible = false;
                            grdSalesEntryOne.Columns[13].Visible = false;
                            grdSalesEntryOne.Columns[14].Visible = true;
                            grdSalesEntryOne.Columns[15].Visible = false;
                        }
                        else if (strEntryMode == "16")
                        {
                            grdSalesEntryOne.Columns[2].Visible = true;
                            grdSalesEntryOne.Columns[3].Visible = true;
                            grdSalesEntryOne.Columns[4].Visible = true;
                            grdSalesEntryOne.Columns[5].Visible = true;
                            grdSalesEntryOne.Columns[6].Visible = true;
                            grdSalesEntryOne.Columns[7].Visible = true;
                            grdSalesEntryOne.Columns[8].Visible = false;
                            grdSalesEntryOne.Columns[9].Visible = false;
                            grdSalesEntryOne.Columns[10].Visible = true;
                            grdSalesEntryOne.Columns[11].Visible = true;
                            grdSalesEntryOne.Columns[12].Visible = false;
                            grdSalesEntryOne.Columns[13].Visible = false;
                            grdSalesEntryOne.Columns[14].Visible = true;
                            grdSalesEntryOne.Columns[15].Visible = true;
                        }
                        else if (strEntryMode == "17")
                        {
                            grdSalesEntryOne.Columns[2].Visible = false;
                            grdSalesEntryOne.Columns[3].Visible = true;
                            grdSalesEntryOne.Columns[4].Visible = false;
                            grdSalesEntryOne.Columns[5].Visible = true;
                            grdSalesEntryOne.Columns[6].Visible = false;
                            grdSalesEntryOne.Columns[7].Visible = true;
                            grdSalesEntryOne.Columns[8].Visible = false;
                            grdSalesEntryOne.Columns[9].Visible = false;
                            grdSalesEntryOne.Columns[10].Visible = false;
                            grdSalesEntryOne.Columns[11].Visible = true;
                            grdSalesEntryOne.Columns[12].Visible = false;
                            grdSalesEntryOne.Columns[13].Visible = false;
                            grdSalesEntryOne.Columns[14].Visible = false;
                            grdSalesEntryOne.Columns[15].Visible = true;
                        }
                    }
                    else if (dsSetting.Tables[0].Rows[0][4].ToString() == "14")
                    {
                        if (strEntryMode == "15")
                        {
                            grdSalesEntryOne.Columns[2].Visible = true;
                            grdSalesEntryOne.Columns[3].Visible = false;
                            grdSalesEntryOne.Columns[4].Visible = true;
                            grdSalesEntryOne.Columns[5].Visible = false;
                            grdSalesEntryOne.Columns[6].Visible = false;
                            grdSalesEntryOne.Columns[7].Visible = false;
                            grdSalesEntryOne.Columns[8].Visible = true;
                            grdSalesEntryOne.Columns[9].Visible = false;
                            grdSalesEntryOne.Columns[10].Visible = true;
                            grdSalesEntryOne.Columns[11].Visible = false;
                            grdSalesEntryOne.Columns[12].Visible = true;
                            grdSalesEntryOne.Columns[13].Visible = false;
                            grdSalesEntryOne.Columns[14].Visible = false;
                            grdSalesEntryOne.Columns[15].Visible = false;
                        }
                        else if (strEntryMode == "16")
                        {
                            grdSalesEntryOne.Columns[2].Visible = true;
                            grdSalesEntryOne.Columns[3].Visible = true;
                            grdSalesEntryOne.Columns[4].Visible = true;
                            grdSalesEntryOne.Columns[5].Visible = true;
                            grdSalesEntryOne.Columns[6].Visible = false;
                            grdSalesEntryOne.Columns[7].Visible = false;
                            grdSalesEntryOne.Columns[8].Visible = true;
                            grdSalesEntryOne.Columns[9].Visible = true;
                            grdSalesEntryOne.Columns[10].Visible = true;
                            grdSalesEntryOne.Columns[11].Visible = true;
                            grdSalesEntryOne.Columns[12].Visible = true;
                            grdSalesEntryOne.Columns[13].Visible = true;
                            grdSalesEntryOne.Columns[14].Visible = false;
                            grdSalesEntryOne.Columns[15].Visible = false;
                        }
                        else if (strEntryMode == "17")
                        {
                            grdSalesEntryOne.Columns[2].Visible = false;
                            grdSalesEntryOne.Columns[3].Visible = true;
                            grdSalesEntryOne.Columns[4].Visible = false;
                            grdSalesEntryOne.Columns[5].Visible = true;
                            grdSalesEntryOne.Columns[6].Visible = false;
                            grdSalesEntryOne.Columns[7].Visible = false;
                            grdSalesEntryOne.Columns[8].Visible = false;
                            grdSalesEntryOne.Columns[9].Visible = true;
                            grdSalesEntryOne.Columns[10].Visible = false;
                            grdSalesEntryOne.Columns[11].Visible = true;
                            grdSalesEntryOne.Columns[12].Visible = false;
                            grdSalesEntryOne.Columns[13].Visible = true;
                            grdSalesEntryOne.Columns[14].Visible = false;
                            grdSalesEntryOne.Columns[15].Visible = false;
                        }
                    }
                }

                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    for (int i = 0; i < e.Row.Cells.Count; i++)
                    {
                        if (Regex.IsMatch(e.Row.Cells[i].Text.Trim(), @"^[0-9,.-]*$"))
                        {
                            e.Row.Cells[i].HorizontalAlign = HorizontalAlign.Right;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, grdSalesEntryOne_RowDataBound", ex.Message);
            lblError.Text = "Error while Binding data";
        }

    }
    private void SetInitialRow(DataTable dtData)
    {
        // Starts the one-item-at-a-time grid. It builds a 14-column string table whose names the
        // other row methods use, binds one placeholder row, and keeps the table in
        // ViewState["CurrentTable"] as the grid's backing store between postbacks. The
        // placeholder's inputs stay disabled and its add and delete buttons hidden until
        // ddlItemBrand_SelectedIndexChanged fills it from the chosen item.
        DataSet dsSetting = (DataSet)Session["dsSetting"];

        DataTable dt = new DataTable();
        DataRow dr = null;
        // Column order matters: FillDictionary reads these by position. Column 1 is the item id, 7
        // and 8 are sale cases and units, and 13 is BPC.
        dt.Columns.Add(new DataColumn("RowNumber", typeof(string)));
        dt.Columns.Add(new DataColumn("ID", typeof(string)));
        dt.Columns.Add(new DataColumn("Item", typeof(string)));
        dt.Columns.Add(new DataColumn("OPENINGSTOCK_CASES", typeof(string)));
        dt.Columns.Add(new DataColumn("OPENINGSTOCK_UNIT", typeof(string)));
        dt.Columns.Add(new DataColumn("PURCHASES_CASES", typeof(string)));
        dt.Columns.Add(new DataColumn("PURCHASES_UNIT", typeof(string)));
        dt.Columns.Add(new DataColumn("SALE_CASES", typeof(string)));
        dt.Columns.Add(new DataColumn("SALE_UNIT", typeof(string)));
        dt.Columns.Add(new DataColumn("TRANSIT_CASES", typeof(string)));
        dt.Columns.Add(new DataColumn("TRANSIT_UNIT", typeof(string)));
        dt.Columns.Add(new DataColumn("CLOSING_CASES", typeof(string)));
        dt.Columns.Add(new DataColumn("CLOSING_UNIT", typeof(string)));
        dt.Columns.Add(new DataColumn("BPC", typeof(string)));

        dr = dt.NewRow();
        // Column 0 is RowNumber, so dr[0] and dr["RowNumber"] set the same cell. Item (column 2)
        // is left null. BPC starts at 1, so the sale and closing formulas divide by 1 until an
        // item supplies its own.
        dr[0] = 1;
        dr[1] = "1";
        dr[3] = "0";
        dr[4] = "0";
        dr[5] = "0";
        dr[6] = "0";
        dr[7] = "0";
        dr[8] = "0";
        dr[9] = "0";
        dr[10] = "0";
        dr[11] = "0";
        dr[12] = "0";
        dr[13] = "1";
        dr["RowNumber"] = 1;
        dt.Rows.Add(dr);

        ViewState["CurrentTable"] = dt;
        grdSalesEntryOne.DataSource = dt;
        grdSalesEntryOne.DataBind();
        // The single row's dropdown is filled from the procedure result, with column 1 of each row
        // as text and column 0 as value.
        DropDownList ddlItemBrand = (DropDownList)grdSalesEntryOne.Rows[0].Cells[1].FindControl("ddlItemBrand");
        FillDropDownList(ddlItemBrand, dtData);
        ImageButton btnSubmit = (ImageButton)grdSalesEntryOne.FooterRow.FindControl("btnAddNewRow");
        btnSubmit.Visible = false;
        ImageButton btndelete = (ImageButton)grdSalesEntryOne.Rows[0].Cells[1].FindControl("imgbtndelete");
        btndelete.Visible = false;

        // With column 4 "13" the sale boxes are the typed inputs, so those are disabled here;
        // otherwise the closing boxes are. ddlItemBrand_SelectedIndexChanged enables the same pair
        // once an item is chosen.
        if (dsSetting.Tables[0].Rows[0][4].ToString() == "13")
        {
            TextBox txtSaleCases = (TextBox)grdSalesEntryOne.Rows[0].Cells[6].FindControl("txtSaleCases");
            txtSaleCases.Enabled = false;
            TextBox txtSaleUnit = (TextBox)grdSalesEntryOne.Rows[0].Cells[7].FindControl("txtSaleUnit");
            txtSaleUnit.Enabled = false;
        }
        else
        {
            TextBox txtClosingCases = (TextBox)grdSalesEntryOne.Rows[0].Cells[12].FindControl("txtClosingCases");
            txtClosingCases.Enabled = false;
            TextBox txtClosingUnit = (TextBox)grdSalesEntryOne.Rows[0].Cells[13].FindControl("txtClosingUnit");
            txtClosingUnit.Enabled = false;
        }
    }    
    private void AddNewRowToGrid()
    {
        // Appends a placeholder row to grdSalesEntryOne. Rebinding recreates every row, so it
        // first copies what each row shows back into the ViewState table. It then adds the new
        // row, rebinds, and prepares the new row: dropdown filled, inputs disabled, delete hidden.
        // Last, SetPreviousData writes the saved values back into the rows' controls.
        DataSet dsData = (DataSet)Session["dsData"];
        DataSet dsSetting = (DataSet)Session["dsSetting"];
        if (ViewState["CurrentTable"] != null)
        {
            DataTable dtCurrentTable = (DataTable)ViewState["CurrentTable"];
            DataRow drCurrentRow = null;
            String Division = dsSetting.Tables[0].Rows[0][4].ToString();
            int x = 0;
            if (dtCurrentTable.Rows.Count > 0)
            {
                drCurrentRow = dtCurrentTable.NewRow();
                // RowNumber and ID continue the count, so with two rows the new one gets 3. Item
                // "Select" is the text SetPreviousData later looks for in this row's dropdown.
                drCurrentRow["RowNumber"] = dtCurrentTable.Rows.Count + 1;
                drCurrentRow["ID"] = dtCurrentTable.Rows.Count + 1;
                drCurrentRow["Item"] = "Select";
                drCurrentRow["OPENINGSTOCK_CASES"] = "0";
                drCurrentRow["OPENINGSTOCK_UNIT"] = "0";
                drCurrentRow["PURCHASES_CASES"] = "0";
                drCurrentRow["PURCHASES_UNIT"] = "0";
                drCurrentRow["SALE_CASES"] = "0";
                drCurrentRow["SALE_UNIT"] = "0";
                drCurrentRow["TRANSIT_CASES"] = "0";
                drCurrentRow["TRANSIT_UNIT"] = "0";
                drCurrentRow["CLOSING_CASES"] = "0";
                drCurrentRow["CLOSING_UNIT"] = "0";
                drCurrentRow["BPC"] = "1";

                //add new row to DataTable

                for (int i = 0; i < dtCurrentTable.Rows.Count; i++)
                {
                    // ID is first taken from the row's label and then overwritten by the
                    // dropdown's selected value, so the dropdown decides.
                    Label lblItemId = (Label)grdSalesEntryOne.Rows[i].Cells[14].FindControl("lblID");
                    dtCurrentTable.Rows[i]["ID"] = lblItemId.Text;

                    DropDownList ddlItemBrand = (DropDownList)grdSalesEntryOne.Rows[i].Cells[1].FindControl("ddlItemBrand");
                    dtCurrentTable.Rows[i]["ID"] = ddlItemBrand.SelectedValue;
                    // The item text is stored because SetPreviousData reselects the dropdown entry
                    // by text, not by value.
                    dtCurrentTable.Rows[i]["Item"] = ddlItemBrand.SelectedItem.Text;
                    dtCurrentTable.Rows[i]["OPENINGSTOCK_CASES"] = grdSalesEntryOne.Rows[i].Cells[2].Text;
                    dtCurrentTable.Rows[i]["OPENINGSTOCK_UNIT"] = grdSalesEntryOne.Rows[i].Cells[3].Text;
                    dtCurrentTable.Rows[i]["PURCHASES_CASES"] = grdSalesEntryOne.Rows[i].Cells[4].Text;
                    dtCurrentTable.Rows[i]["PURCHASES_UNIT"] = grdSalesEntryOne.Rows[i].Cells[5].Text;
                    dtCurrentTable.Rows[i]["TRANSIT_CASES"] = grdSalesEntryOne.Rows[i].Cells[10].Text;
                    dtCurrentTable.Rows[i]["TRANSIT_UNIT"] = grdSalesEntryOne.Rows[i].Cells[11].Text;

                    // Despite its name, Division holds settings column 4. With "13" the sale boxes
                    // are typed and the closing figures are cell text; otherwise the reverse
                    // holds. The copy reads each figure from wherever it lives.
                    if (Division == "13")
                    {
                        TextBox txtSaleCases = (TextBox)grdSalesEntryOne.Rows[i].Cells[6].FindControl("txtSaleCases");
                        dtCurrentTable.Rows[i]["SALE_CASES"] = txtSaleCases.Text;
                        TextBox txtSaleUnit = (TextBox)grdSalesEntryOne.Rows[i].Cells[7].FindControl("txtSaleUnit");
                        dtCurrentTable.Rows[i]["SALE_UNIT"] = txtSaleUnit.Text;
                        dtCurrentTable.Rows[i]["CLOSING_CASES"] = grdSalesEntryOne.Rows[i].Cells[14].Text;
                        dtCurrentTable.Rows[i]["CLOSING_UNIT"] = grdSalesEntryOne.Rows[i].Cells[15].Text;
                    }
                    else
                    {
                        TextBox txtClosingCases = (TextBox)grdSalesEntryOne.Rows[i].Cells[12].FindControl("txtClosingCases");
                        dtCurrentTable.Rows[i]["CLOSING_CASES"] = txtClosingCases.Text;
                        TextBox txtClosingUnit = (TextBox)grdSalesEntryOne.Rows[i].Cells[13].FindControl("txtClosingUnit");
                        dtCurrentTable.Rows[i]["CLOSING_UNIT"] = txtClosingUnit.Text;
                        dtCurrentTable.Rows[i]["SALE_CASES"] = grdSalesEntryOne.Rows[i].Cells[8].Text;
                        dtCurrentTable.Rows[i]["SALE_UNIT"] = grdSalesEntryOne.Rows[i].Cells[9].Text;
                    }
                    Label lblBPC = (Label)grdSalesEntryOne.Rows[i].Cells[16].FindControl("lblBPC");
                    dtCurrentTable.Rows[i]["BPC"] = lblBPC.Text;

                    // x ends equal to the number of existing rows, which is the new row's index
                    // after rebinding.
                    x++;
                }

                dtCurrentTable.Rows.Add(drCurrentRow);
                ViewState["CurrentTable"] = dtCurrentTable;

                grdSalesEntryOne.DataSource = dtCurrentTable;
                grdSalesEntryOne.DataBind();

                DropDownList ddlItemBrand1 = (DropDownList)grdSalesEntryOne.Rows[x].Cells[1].FindControl("ddlItemBrand");
                // The new row's dropdown is filled from the session copy of the procedure result.
                FillDropDownList(ddlItemBrand1, dsData.Tables[0]);

                if (Division == "13")
                {
                    TextBox txtSaleCases1 = (TextBox)grdSalesEntryOne.Rows[x].Cells[6].FindControl("txtSaleCases");
                    txtSaleCases1.Enabled = false;
                    TextBox txtSaleUnit1 = (TextBox)grdSalesEntryOne.Rows[x].Cells[7].FindControl("txtSaleUnit");
                    txtSaleUnit1.Enabled = false;
                }
                else
                {
                    TextBox txtClosingCases1 = (TextBox)grdSalesEntryOne.Rows[x].Cells[12].FindControl("txtClosingCases");
                    txtClosingCases1.Enabled = false;
                    TextBox txtClosingUnit1 = (TextBox)grdSalesEntryOne.Rows[x].Cells[13].FindControl("txtClosingUnit");
                    txtClosingUnit1.Enabled = false;
                }

                ImageButton btndelete1 = (ImageButton)grdSalesEntryOne.Rows[x].Cells[16].FindControl("imgbtndelete");
                btndelete1.Visible = false;
            }
        }
        else
        {
            // Without the ViewState table nothing is added, and only a log line records it.
            exp.WriteToLog("DistributorSalesEntryOnline page,AddNewRowToGrid()", "ViewState is null");
        }
        DataTable dt = (DataTable)ViewState["CurrentTable"];

        SetPreviousData();
    }
    private void SetPreviousData()
    {
        // Writes the ViewState table back into the controls of grdSalesEntryOne, row by row, after
        // a rebind has reset them. Each row's dropdown is filled from Session["dsData"] and
        // reselected by the stored item text. The figures go into cells or text boxes depending on
        // settings column 4, matching where SetRowData read them. Failures are logged and rethrown
        // as a new exception carrying only a generic message.
        int rowIndex = 0;

        DataSet dsData = (DataSet)Session["dsData"];

        DataSet dsSetting = (DataSet)Session["dsSetting"];
        String Division;
        try
        {
            Division = dsSetting.Tables[0].Rows[0][4].ToString();

            if (ViewState["CurrentTable"] != null)
            {
                DataTable dt = (DataTable)ViewState["CurrentTable"];
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        //  Retriving existing values in controls
                        Label lblItemId = (Label)grdSalesEntryOne.Rows[i].Cells[14].FindControl("lblID");
                        lblItemId.Text = (string)dt.Rows[i]["ID"];
               
                        DropDownList ddlItemBrand = (DropDownList)grdSalesEntryOne.Rows[i].Cells[1].FindControl("ddlItemBrand");
                        FillDropDownList(ddlItemBrand, dsData.Tables[0]);
                        ddlItemBrand.ClearSelection();
                        // FindByText returns null when no entry has the stored text. Setting
                        // Selected on that null then throws, and the catch turns it into the
                        // generic exception.
                        ddlItemBrand.Items.FindByText(dt.Rows[i]["Item"].ToString()).Selected = true;
                        grdSalesEntryOne.Rows[i].Cells[2].Text = (string)dt.Rows[i]["OPENINGSTOCK_CASES"];
                        grdSalesEntryOne.Rows[i].Cells[3].Text = (string)dt.Rows[i]["OPENINGSTOCK_UNIT"];
                        grdSalesEntryOne.Rows[i].Cells[4].Text = (string)dt.Rows[i]["PURCHASES_CASES"];
                        grdSalesEntryOne.Rows[i].Cells[5].Text = (string)dt.Rows[i]["PURCHASES_UNIT"];
                        grdSalesEntryOne.Rows[i].Cells[10].Text = (string)dt.Rows[i]["TRANSIT_CASES"];
                        grdSalesEntryOne.Rows[i].Cells[11].Text = (string)dt.Rows[i]["TRANSIT_UNIT"];
                        if (Division == "13")
                        {
                            TextBox txtSaleCases = (TextBox)grdSalesEntryOne.Rows[i].Cells[6].FindControl("txtSaleCases");
                            txtSaleCases.Text = (string)dt.Rows[i]["SALE_CASES"];
                            TextBox txtSaleUnit = (TextBox)grdSalesEntryOne.Rows[i].Cells[7].FindControl("txtSaleUnit");
                            txtSaleUnit.Text = (string)dt.Rows[i]["SALE_UNIT"];
                            grdSalesEntryOne.Rows[i].Cells[14].Text = (string)dt.Rows[i]["CLOSING_CASES"];
                            grdSalesEntryOne.Rows[i].Cells[15].Text = (string)dt.Rows[i]["CLOSING_UNIT"];
                        }
                        else
                        {
                            TextBox txtClosingCases = (TextBox)grdSalesEntryOne.Rows[i].Cells[12].FindControl("txtClosingCases");
                            txtClosingCases.Text = (string)dt.Rows[i]["CLOSING_CASES"];
                            TextBox txtClosingUnit = (TextBox)grdSalesEntryOne.Rows[i].Cells[13].FindControl("txtClosingUnit");
                            txtClosingUnit.Text = (string)dt.Rows[i]["CLOSING_UNIT"];
                            grdSalesEntryOne.Rows[i].Cells[8].Text = (string)dt.Rows[i]["SALE_CASES"];
                            grdSalesEntryOne.Rows[i].Cells[9].Text = (string)dt.Rows[i]["SALE_UNIT"];
                        }
                        Label lblBPC = (Label)grdSalesEntryOne.Rows[i].Cells[16].FindControl("lblBPC");
                        lblBPC.Text = (string)dt.Rows[i]["BPC"];

                        rowIndex++;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, SetPreviousData()", ex.Message);
            lblError.Text = "Error while persisting Previous Data";
            throw new Exception("Error while persisting Previous Data");
        }
    }
    private void FillDropDownList(DropDownList ddl, DataTable dt)
    {
        // Adds one list item per table row, with text from column 1 and value from column 0.
        // Existing items are kept, so it appends to whatever the list already holds.
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            ListItem li = new ListItem(dt.Rows[i][1].ToString(), dt.Rows[i][0].ToString());
            ddl.Items.Add(li);
        }
    }
    protected void ddlItemBrand_SelectedIndexChanged(Object sender, EventArgs e)
    {
        // Fills a grdSalesEntryOne row from the chosen item. It finds the item's row in the
        // session copy of the procedure result and copies opening, purchases, transit, sale,
        // closing and BPC into the cells and boxes. It then enables the typed pair and shows the
        // add and delete buttons. An item id missing from the data leaves drData empty, so the
        // indexing throws; that is logged and rethrown.
        String strItemId;
        String Division;

        GridViewRow row = (GridViewRow)((DropDownList)sender).NamingContainer;
        int rowIndex = row.RowIndex;

        try
        {

            DropDownList ddlItemBrand = (DropDownList)row.FindControl("ddlItemBrand");
            strItemId = ddlItemBrand.SelectedValue;
            DataSet dsData = (DataSet)Session["dsData"];
            // The id is placed unquoted into the DataTable filter expression, so it must read as a
            // numeric literal compared against the ID column.
            DataRow[] drData = dsData.Tables[0].Select("ID=" + strItemId);
            DataSet dsSetting = (DataSet)Session["dsSetting"];
            Division = dsSetting.Tables[0].Rows[0][4].ToString();

            Label lblID = (Label)row.FindControl("lblID");
            lblID.Text = strItemId;

            // Result columns by position: 2–5 opening and purchases, 6–7 sale, 8–9 transit, 10–11
            // closing, and 12 BPC, matching the grid's cell pairs.
            row.Cells[2].Text = drData[0][2].ToString();
            row.Cells[3].Text = drData[0][3].ToString();
            row.Cells[4].Text = drData[0][4].ToString();
            row.Cells[5].Text = drData[0][5].ToString();
            row.Cells[10].Text = drData[0][8].ToString();
            row.Cells[11].Text = drData[0][9].ToString();
            // With "13" the sale boxes take the item's sale figures and become editable, while
            // closing shows as text. Otherwise the closing boxes become editable and the sale
            // shows as text.
            if (Division == "13")
            {
                TextBox txtSaleCases = (TextBox)row.FindControl("txtSaleCases");
                txtSaleCases.Text = drData[0][6].ToString();
                txtSaleCases.Enabled = true;
                TextBox txtSaleUnit = (TextBox)row.FindControl("txtSaleUnit");
                txtSaleUnit.Text = drData[0][7].ToString();
                txtSaleUnit.Enabled = true;
                row.Cells[14].Text = drData[0][10].ToString();
                row.Cells[15].Text = drData[0][11].ToString();
            }
            else
            {
                TextBox txtClosingCases = (TextBox)row.FindControl("txtClosingCases");
                txtClosingCases.Text = drData[0][10].ToString();
                txtClosingCases.Enabled = true;
                TextBox txtClosingUnit = (TextBox)row.FindControl("txtClosingUnit");
                txtClosingUnit.Text = drData[0][11].ToString();
                txtClosingUnit.Enabled = true;
                row.Cells[8].Text = drData[0][6].ToString();
                row.Cells[9].Text = drData[0][7].ToString();
            }
            Label lblBPC = (Label)row.FindControl("lblBPC");
            lblBPC.Text = drData[0][12].ToString();

            ImageButton btnSubmit = (ImageButton)grdSalesEntryOne.FooterRow.FindControl("btnAddNewRow");
            btnSubmit.Visible = true;
            ImageButton btndelete = (ImageButton)row.FindControl("imgbtndelete");
            btndelete.Visible = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, ddlItemBrand_SelectedIndexChanged", ex.Message);
            lblError.Text = "Error while fetching data.";
            throw new Exception("Error while fetching data");
        }
    }
    protected void imgbtndelete_Click(object sender, EventArgs e)
    {
        // GridView.DeleteRow raises RowDeleting for this row, which grdSalesEntryOne_RowDeleting
        // handles.
        GridViewRow row = (GridViewRow)((ImageButton)sender).NamingContainer;
        grdSalesEntryOne.DeleteRow(row.RowIndex);
    }
    protected void grdSalesEntryOne_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // Handles a Delete command on grdSalesEntryOne. It saves the controls into the ViewState
        // table and removes the row named by the command argument, but only while at least two
        // rows exist. It then rebinds, prepares the row that moved into that index, and restores
        // every row with SetPreviousData. With one row left the command changes nothing.
        if (e.CommandName == "Delete")
        {
            String Division;

            // The command argument carries the row index of the clicked button.
            int rowIndex = Convert.ToInt32(e.CommandArgument.ToString());
            SetRowData();
            DataSet dsData = (DataSet)Session["dsData"];
            DataSet dsSetting = (DataSet)Session["dsSetting"];
            if (ViewState["CurrentTable"] != null)
            {
                DataTable dtChanged = (DataTable)ViewState["CurrentTable"];
                Division = dsSetting.Tables[0].Rows[0][4].ToString();
                if (dtChanged.Rows.Count > 1)
                {
                    dtChanged.Rows.Remove(dtChanged.Rows[rowIndex]);

                    dtChanged.NewRow();
                    ViewState["CurrentTable"] = dtChanged;
                    grdSalesEntryOne.DataSource = dtChanged;
                    grdSalesEntryOne.DataBind();
                    if (rowIndex < grdSalesEntryOne.Rows.Count)
                    {
                        DropDownList ddlItemBrand = (DropDownList)grdSalesEntryOne.Rows[rowIndex].Cells[1].FindControl("ddlItemBrand");
                        FillDropDownList(ddlItemBrand, dsData.Tables[0]);
                        if (Division == "13")
                        {
                            TextBox txtSaleCases = (TextBox)grdSalesEntryOne.Rows[rowIndex].Cells[6].FindControl("txtSaleCases");
                            txtSaleCases.Enabled = false;
                            TextBox txtSaleUnit = (TextBox)grdSalesEntryOne.Rows[rowIndex].Cells[7].FindControl("txtSaleUnit");
                            txtSaleUnit.Enabled = false;
                        }
                        else
                        {
                            // A TableCell is not a naming container, so Cell.FindControl searches
                            // the whole row. The cell index used here therefore does not limit
                            // where the box is found.
                            TextBox txtClosingCases = (TextBox)grdSalesEntryOne.Rows[rowIndex].Cells[10].FindControl("txtClosingCases");
                            txtClosingCases.Enabled = false;
                            TextBox txtClosingUnit = (TextBox)grdSalesEntryOne.Rows[rowIndex].Cells[11].FindControl("txtClosingUnit");
                            txtClosingUnit.Enabled = false;
                        }
                    }
                    SetPreviousData();
                }
            }
        }
    }
    private void SetRowData()
    {
        // Copies what each grdSalesEntryOne row shows into the ViewState table, the reverse of
        // SetPreviousData, so the table can be rebound without losing typed values. It expects the
        // grid to have at least as many rows as the table. Errors are logged and rethrown as a
        // generic exception.
        int rowIndex = 0;
        DataSet dsData = (DataSet)Session["dsData"];
        string Division;
        DataSet dsSetting = (DataSet)Session["dsSetting"];
        try
        {
            if (ViewState["CurrentTable"] != null)
            {
                DataTable dtCurrentTable = (DataTable)ViewState["CurrentTable"];
                Division = dsSetting.Tables[0].Rows[0][4].ToString();
                if (dtCurrentTable.Rows.Count > 0)
                {
                    for (int i = 0; i < dtCurrentTable.Rows.Count; i++)
                    {
                        // Storing existing values in control to datatable

                        Label lblItemId = (Label)grdSalesEntryOne.Rows[i].Cells[14].FindControl("lblID");
                        dtCurrentTable.Rows[i]["ID"] = lblItemId.Text;

                        DropDownList ddlItemBrand = (DropDownList)grdSalesEntryOne.Rows[i].Cells[1].FindControl("ddlItemBrand");
                        dtCurrentTable.Rows[i]["ID"] = ddlItemBrand.SelectedValue;
                        dtCurrentTable.Rows[i]["Item"] = ddlItemBrand.SelectedItem.Text;
                        dtCurrentTable.Rows[i]["OPENINGSTOCK_CASES"] = grdSalesEntryOne.Rows[i].Cells[2].Text;
                        dtCurrentTable.Rows[i]["OPENINGSTOCK_UNIT"] = grdSalesEntryOne.Rows[i].Cells[3].Text;
                        dtCurrentTable.Rows[i]["PURCHASES_CASES"] = grdSalesEntryOne.Rows[i].Cells[4].Text;
                        dtCurrentTable.Rows[i]["PURCHASES_UNIT"] = grdSalesEntryOne.Rows[i].Cells[5].Text;
                        dtCurrentTable.Rows[i]["TRANSIT_CASES"] = grdSalesEntryOne.Rows[i].Cells[10].Text;
                        dtCurrentTable.Rows[i]["TRANSIT_UNIT"] = grdSalesEntryOne.Rows[i].Cells[11].Text;

                        if (Division == "13")
                        {
                            TextBox txtSaleCases = (TextBox)grdSalesEntryOne.Rows[i].Cells[6].FindControl("txtSaleCases");
                            dtCurrentTable.Rows[i]["SALE_CASES"] = txtSaleCases.Text;
                            TextBox txtSaleUnit = (TextBox)grdSalesEntryOne.Rows[i].Cells[7].FindControl("txtSaleUnit");
                            dtCurrentTable.Rows[i]["SALE_UNIT"] = txtSaleUnit.Text;
                            dtCurrentTable.Rows[i]["CLOSING_CASES"] = grdSalesEntryOne.Rows[i].Cells[14].Text;
                            dtCurrentTable.Rows[i]["CLOSING_UNIT"] = grdSalesEntryOne.Rows[i].Cells[15].Text;
                        }
                        else
                        {
                            TextBox txtClosingCases = (TextBox)grdSalesEntryOne.Rows[i].Cells[12].FindControl("txtClosingCases");
                            dtCurrentTable.Rows[i]["CLOSING_CASES"] = txtClosingCases.Text;
                            TextBox txtClosingUnit = (TextBox)grdSalesEntryOne.Rows[i].Cells[13].FindControl("txtClosingUnit");
                            dtCurrentTable.Rows[i]["CLOSING_UNIT"] = txtClosingUnit.Text;
                            dtCurrentTable.Rows[i]["SALE_CASES"] = grdSalesEntryOne.Rows[i].Cells[8].Text;
                            dtCurrentTable.Rows[i]["SALE_UNIT"] = grdSalesEntryOne.Rows[i].Cells[9].Text;
                        }
                        Label lblBPC = (Label)grdSalesEntryOne.Rows[i].Cells[16].FindControl("lblBPC");
                        dtCurrentTable.Rows[i]["BPC"] = lblBPC.Text;

                        rowIndex++;
                    }
                    ViewState["CurrentTable"] = dtCurrentTable;
                }
            }
            else
            {
                exp.WriteToLog("DistributorSalesEntryOnline page,SetRowData()", "ViewState is null");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, SetRowData()", ex.Message);
            lblError.Text = "Error while persisting Data";
            throw new Exception("Error while persisting Data");
        }
    }
    protected void grdSalesEntryOne_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // Saves the controls into the ViewState table, then removes the row at e.RowIndex. It
        // rebinds, fills the dropdown of the row that moved into that index, and restores the rest
        // with SetPreviousData. The count check lets even the only row be removed.
        SetRowData();
        int rowIndex = Convert.ToInt32(e.RowIndex);

        DataSet dsData = (DataSet)Session["dsData"];

        try
        {
            if (ViewState["CurrentTable"] != null)
            {
                DataTable dtCurrentTable = (DataTable)ViewState["CurrentTable"];
                if (dtCurrentTable.Rows.Count >= 1)
                {
                    dtCurrentTable.Rows.Remove(dtCurrentTable.Rows[rowIndex]);

                    dtCurrentTable.NewRow();
                    ViewState["CurrentTable"] = dtCurrentTable;
                    grdSalesEntryOne.DataSource = dtCurrentTable;
                    grdSalesEntryOne.DataBind();
                    if (rowIndex < grdSalesEntryOne.Rows.Count)
                    {
                        DropDownList ddlItemBrand = (DropDownList)grdSalesEntryOne.Rows[rowIndex].Cells[1].FindControl("ddlItemBrand");
                        FillDropDownList(ddlItemBrand, dsData.Tables[0]);
                    }
                    SetPreviousData();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, grdSalesEntryOne_RowDeleting", ex.Message);
            lblError.Text = "Error while Deleting GridRow";
        }

    }
    public Dictionary<string, string> FillDictionary()
    {
        // Builds the save dictionary for the "26" and "25" layouts from what is on screen, keyed
        // by item id and holding units sold as text. Any other layout value returns an empty
        // dictionary. Errors are logged and rethrown with a generic message, which the catch in
        // btnSave_Click reports.
        Dictionary<string, string> DicSalesData = new Dictionary<string, string>();
        DataSet dsSetting = (DataSet)Session["dsSetting"];
        String strEntryMode = dsSetting.Tables[0].Rows[0][5].ToString();
        Int32 intBPC = 1;

        try
        {
            decimal decPurchCases;
            decimal decPurchUnit;
            decimal decSaleQty;

            if (dsSetting.Tables[0].Rows[0][9].ToString() == "26")
            {
                // Layout "26": SetRowData first copies the controls into the ViewState table. Each
                // row whose column 1 (ID) is not "Select" then adds one entry.
                SetRowData();
                String strItem;
                DataTable dsData = (DataTable)ViewState["CurrentTable"];

                if (dsData.Rows.Count > 0)
                {
                    for (int i = 0; i < dsData.Rows.Count; i++)
                    {
                        if (dsData.Rows[i][1].ToString() != "Select")
                        {
                            // Despite the variable names, columns 7 and 8 are SALE_CASES and
                            // SALE_UNIT. With BPC 6, 2 cases and 1 unit give 13 units. A repeated
                            // item id overwrites the earlier row's value.
                            intBPC = Convert.ToInt32(dsData.Rows[i][13].ToString());
                            strItem = dsData.Rows[i][1].ToString();
                            if (dsData.Rows[i][7].ToString() == "")
                            {
                                decPurchCases = 0;
                            }
                            else
                            {
                                decPurchCases = Convert.ToDecimal(dsData.Rows[i][7].ToString());
                            }
                            if (dsData.Rows[i][8].ToString() == "")
                            {
                                decPurchUnit = 0;
                            }
                            else
                            {
                                decPurchUnit = Convert.ToDecimal(dsData.Rows[i][8].ToString());
                            }
                            decSaleQty = decPurchCases * intBPC + decPurchUnit;

                            if (DicSalesData.ContainsKey(strItem))
                            {
                                DicSalesData[strItem] = Convert.ToString(decSaleQty);
                            }
                            else
                            {
                                DicSalesData.Add(strItem, Convert.ToString(decSaleQty));
                            }

                        }
                    }
                }
            }
            else if (dsSetting.Tables[0].Rows[0][9].ToString() == "25")
            {
                String strBrandId;
                String strItemId;
                String strsize;
                decimal decSaleCases;
                decimal decBPC;

                DataSet dsNonblankdtItem = new DataSet();
                DataSet dsSizeOnColumnData = (DataSet)Session["dsSizeOnColumnData"];
                // Layout "25": grid row i is read against data row i − 1, starting at i = 1. The
                // hidden lblId label in the grid row supplies the brand id.
                for (int i = 1; i < dsSizeOnColumnData.Tables[0].Rows.Count; i++)
                {

                    Label lblID = (Label)grdSizeOnColumn.Rows[i].Cells[0].FindControl("lblId");
                    strBrandId = lblID.Text;

                    // Columns from index 2 on are size columns. Only cells whose original value is
                    // non-empty have a visible text box, and only a value that differs from the
                    // original is saved, so untouched cells add no entry.
                    for (int j = 2; j < dsSizeOnColumnData.Tables[0].Columns.Count; j++)
                    {
                        // for Texboxes containing values
                        if (dsSizeOnColumnData.Tables[0].Rows[i - 1][j].ToString() != "")
                        {
                            //CASES AND UNIT
                            if (strEntryMode == "16")
                            {
                                // retrieving cases and unit text box value
                                TextBox txtcases = (TextBox)grdSizeOnColumn.Rows[i].Cells[j].FindControl("grdTextBox" + j.ToString());
                                // In mode "16" columns come in pairs: column j is cases and j + 1
                                // is units. The j++ below skips the unit column once the pair is
                                // handled.
                                TextBox txtUnit = (TextBox)grdSizeOnColumn.Rows[i].Cells[j].FindControl("grdTextBox" + (j + 1).ToString());
                                if (dsSizeOnColumnData.Tables[0].Rows[i - 1][j].ToString() != txtcases.Text || dsSizeOnColumnData.Tables[0].Rows[i - 1][j + 1].ToString() != txtUnit.Text)
                                { // header containg both cases and unit column under 1 column name
                                    string strcol;
                                    strcol = dsSizeOnColumnData.Tables[0].Columns[j].ColumnName;
                                    // The size is the column name up to the first underscore; a
                                    // name such as S1_C gives S1. The size and the brand id
                                    // together select the PItem row.
                                    strsize = strcol.Substring(0, strcol.IndexOf("_"));
                                    // query to retrieve item id details by brand id and size 
                                    Query = "SELECT ItemId,BPC FROM PItem WHERE BRANDID='" + strBrandId + "' AND ITEMSIZE ='" + strsize + "'";
                                    dsNonblankdtItem = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                    strItemId = dsNonblankdtItem.Tables[0].Rows[0][0].ToString();
                                    decBPC = Convert.ToDecimal(dsNonblankdtItem.Tables[0].Rows[0][1].ToString());

                                    // With column 4 "14" the boxes hold closing stock. The sale is
                                    // the item's stored figures from columns 9 and 10 of its row
                                    // in the second result table, added as they are, minus the
                                    // typed closing in units. Example: stored 30 and 4, with 1
                                    // case 2 units typed and BPC 12, gives 34 − 14 = 20.
                                    if (dsSetting.Tables[0].Rows[0][4].ToString() == "14")
                                    {
                                        DataRow[] drrow = dsSizeOnColumnData.Tables[1].Select("ITEMID=" + strItemId);
                                        decimal intsalecases = Convert.ToDecimal(drrow[0][9].ToString());
                                        decimal intsaleunit = Convert.ToDecimal(drrow[0][10].ToString());
                                        if (txtcases.Text == "")
                                        {
                                            txtcases.Text = "0";
                                        }
                                        if (txtUnit.Text == "")
                                        {
                                            txtUnit.Text = "0";
                                        }
                                        decSaleCases = Convert.ToDecimal(txtcases.Text) * decBPC + Convert.ToDecimal(txtUnit.Text);
                                        decSaleQty = intsalecases + intsaleunit - decSaleCases;
                                    }
                                    else
                                    {
                                        // Otherwise the boxes hold the sale itself: cases times
                                        // BPC plus units.
                                        if (txtcases.Text == "")
                                        {
                                            decPurchCases = 0;
                                        }
                                        else
                                        {
                                            decPurchCases = Convert.ToDecimal(txtcases.Text);
                                        }
                                        if (txtUnit.Text == "")
                                        {
                                            decPurchUnit = 0;
                                        }
                                        else
                                        {
                                            decPurchUnit = Convert.ToDecimal(txtUnit.Text);
                                        }
                                        decSaleQty = decPurchCases * decBPC + decPurchUnit;
                                       
                                    }
                                    if (DicSalesData.ContainsKey(strItemId))
                                    {
                                        DicSalesData[strItemId] = Convert.ToString(decSaleQty);
                                    }
                                    else
                                    {
                                        DicSalesData.Add(strItemId, Convert.ToString(decSaleQty));
                                    }
                                }
                                j++;
                            }

                            else
                            {
                                TextBox txtcase = (TextBox)grdSizeOnColumn.Rows[i].Cells[j].FindControl("grdTextBox" + j.ToString());

                                if (dsSizeOnColumnData.Tables[0].Rows[i - 1][j].ToString() != txtcase.Text)
                                {
                                    string strcol;
                                    strcol = dsSizeOnColumnData.Tables[0].Columns[j].ColumnName;
                                    strsize = strcol.Substring(0, strcol.IndexOf("_"));
                                    //CASES
                                    if (strEntryMode == "15")
                                    {
                                        // Mode "15" has one cases column per size. The sale is
                                        // cases times that item's BPC, so 3 cases with BPC 12 give
                                        // 36.
                                        Query = "SELECT ItemId,BPC FROM PItem WHERE BRANDID='" + strBrandId + "' AND ITEMSIZE ='" + strsize + "'";
                                        dsNonblankdtItem = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                        strItemId = dsNonblankdtItem.Tables[0].Rows[0][0].ToString();
                                        decBPC = Convert.ToDecimal(dsNonblankdtItem.Tables[0].Rows[0][1].ToString());
                                        if (txtcase.Text == "")
                                        {
                                            decPurchCases = 0;
                                        }
                                        else
                                        {
                                            decPurchCases = Convert.ToDecimal(txtcase.Text);
                                        }
                                        decSaleQty = decPurchCases * decBPC;
                                        if (DicSalesData.ContainsKey(strItemId))
                                        {
                                            DicSalesData[strItemId] = Convert.ToString(decSaleQty);
                                        }
                                        else
                                        {
                                            DicSalesData.Add(strItemId, Convert.ToString(decSaleQty));
                                        }

                                    }
                                    //UNIT
                                    else if (strEntryMode == "17")
                                    {
                                        // Mode "17" has one units column per size and saves the
                                        // typed units unchanged; ReturnScaler here fetches only
                                        // the item id.
                                        Query = "SELECT ItemId FROM PItem WHERE BRANDID='" + strBrandId + "' AND ITEMSIZE ='" + strsize + "'";
                                        strItemId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                        if (txtcase.Text == "")
                                        {
                                            decPurchUnit = 0;
                                        }
                                        else
                                        {
                                            decPurchUnit = Convert.ToDecimal(txtcase.Text);
                                        }
                                        decSaleQty = decPurchUnit;
                                        if (DicSalesData.ContainsKey(strItemId))
                                        {
                                            DicSalesData[strItemId] = Convert.ToString(decSaleQty);
                                        }
                                        else
                                        {
                                            DicSalesData.Add(strItemId, Convert.ToString(decSaleQty));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorSalesEntryOnline page, FillDictionary()", ex.Message);
            lblError.Text = "Error while Fetching Data for Insert";
            throw new Exception("Error while Fetching Data for Insert");
        }

        return DicSalesData;
    }
    private void CreateGridTemplete(DataTable dtData)
    {
        // Rebuilds grdSizeOnColumn's columns from the data table. It adds a hidden BrandId column
        // with label lblId, a Brand label column, and one text-box column per remaining data
        // column with id grdTextBox plus the column index. FillDictionary and the row-bound
        // handler find the boxes by that id, so the index must match the data column index.
        DataSet dsSetting = (DataSet)Session["dsSetting"];
        String strEntryMode = dsSetting.Tables[0].Rows[0][5].ToString();

        grdSizeOnColumn.Columns.Clear();

        TemplateField tfield1 = new TemplateField();
        tfield1.ShowHeader = true;
        tfield1.HeaderTemplate = new SalesGridViewTemplate(DataControlRowType.Header, "BrandId", "", "", "", strEntryMode);
        tfield1.ItemTemplate = new SalesGridViewTemplate(DataControlRowType.DataRow, "", "BrandId", "Label", "lblId", strEntryMode);
        tfield1.Visible = false;
        grdSizeOnColumn.Columns.Add(tfield1);

        TemplateField tfield2 = new TemplateField();
        tfield2.ShowHeader = true;
        tfield2.HeaderTemplate = new SalesGridViewTemplate(DataControlRowType.Header, "Brand", "", "", "", strEntryMode);
        tfield2.ItemTemplate = new SalesGridViewTemplate(DataControlRowType.DataRow, "", "Brand", "Label", "lblBrand", strEntryMode);
        grdSizeOnColumn.Columns.Add(tfield2);
        //For entries of cases and unit from 3rd column to last
        for (int i = 2; i <= dtData.Columns.Count - 1; i++)
        {
            TemplateField tfield = new TemplateField();
            tfield.ShowHeader = true;
            tfield.HeaderTemplate = new SalesGridViewTemplate(DataControlRowType.Header, dtData.Columns[i].ColumnName.ToString(), "", "", "", strEntryMode);
            tfield.ItemTemplate = new SalesGridViewTemplate(DataControlRowType.DataRow, "", dtData.Columns[i].ColumnName.ToString(), "TextBox", "grdTextBox" + i.ToString(), strEntryMode);
            grdSizeOnColumn.Columns.Add(tfield);
        }
    }
    protected void grdSizeOnColumn_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Formats grdSizeOnColumn. On the header it builds an extra row above the normal header
        // that groups columns by the part of their name before the first underscore, and renames
        // each normal header cell to the part after it. On data rows it hides text boxes whose
        // source value is empty. It casts DataSource to DataTable, which holds during the bind in
        // btnDisplay_Click.
        string strCol = "";
        string strHeader = "";
        string strSingleHeader = "";

        GridView grdgridView = (GridView)sender;
        DataTable dtbData = (DataTable)grdgridView.DataSource;

        DataSet dsSetting = (DataSet)Session["dsSetting"];
        String strEntryMode = dsSetting.Tables[0].Rows[0][5].ToString();

        if (e.Row.RowType == DataControlRowType.Header)
        {
            GridView gvobj = (GridView)sender;
            GridViewRow HeaderRow = new GridViewRow(0, 0, DataControlRowType.Header, DataControlRowState.Insert);

            // Example in mode "16" with columns BrandId, Brand, S1_C, S1_U, S2_C, S2_U: the extra
            // row gets an empty cell, then S1 and S2 each spanning two columns. Header cells 2 to
            // 4 become C, U and C, since both loops stop before the last column. Every column past
            // the first two must contain an underscore, or Substring throws.
            for (int i = 1; i < dtbData.Columns.Count - 1; i++)
            {
                strCol = dtbData.Columns[i].ColumnName;
                if (i <= 1)
                {
                    TableCell hd_cell = new TableCell();
                    HeaderRow.Cells.Add(hd_cell);
                }
                else if (strSingleHeader != strCol.Substring(0, strCol.IndexOf("_")))
                {
                    strSingleHeader = strCol.Substring(0, strCol.IndexOf("_"));
                    TableCell hd_cell = new TableCell();
                    hd_cell.Text = strSingleHeader;
                    if (strEntryMode == "16")
                    {
                        // A size spans two header cells only in mode "16", where each size has a
                        // cases and a units column.
                        hd_cell.ColumnSpan = 2;
                    }
                    hd_cell.HorizontalAlign = HorizontalAlign.Center;
                    HeaderRow.Cells.Add(hd_cell);
                }
            }

            for (int i = 0; i < dtbData.Columns.Count - 1; i++)
            {
                strHeader = dtbData.Columns[i].ColumnName;
                if (i > 1)
                {
                    strCol = strHeader;
                    strSingleHeader = strCol.Substring(0, strCol.IndexOf("_"));
                    TableCell hd_cell = e.Row.Cells[i];
                    hd_cell.Text = strHeader.Substring(strCol.IndexOf("_") + 1);
                }
            }
            // Inserting at index 0 of the grid's inner table puts the group row above the normal
            // header.
            grdSizeOnColumn.Controls[0].Controls.AddAt(0, HeaderRow);

        }
        else if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView drv = (DataRowView)e.Row.DataItem;
            // Hides the box for sizes with no source value, so only existing item sizes can be
            // typed into. The appended blank row therefore shows no boxes.
            for (int i = 2; i < drv.Row.Table.Columns.Count - 1; i++)
            {
                if (drv[i].ToString() == "")
                {
                    TextBox txtbox = (TextBox)e.Row.FindControl("grdTextBox" + i.ToString());
                    txtbox.Visible = false;
                }
            }
        }
    }
    protected void restore_columns()
    {
        // Re-adds the cached column objects to grdSizeOnColumn on postback and instantiates their
        // templates into the existing header, data and footer cells so the text boxes exist again.
        // It then rebuilds the group header row. It depends on the Cache entry saved in
        // btnDisplay_Click; if that entry is gone, fields is null and the foreach throws.
        DataControlFieldCollection fields = (DataControlFieldCollection)Cache["cols" + Session.SessionID];
        // Clears GridView columns.
        grdSizeOnColumn.Columns.Clear();
        // Iterates GridView columns and instantiate their template fields.
        foreach (DataControlField col in fields)
        {
            grdSizeOnColumn.Columns.Add(col);

            if (col.GetType() == typeof(TemplateField))
            {
                TemplateField tfield = (TemplateField)col;
                int columnindex = grdSizeOnColumn.Columns.IndexOf(tfield);

                if (tfield.HeaderTemplate != null)
                {
                    tfield.HeaderTemplate.InstantiateIn(grdSizeOnColumn.HeaderRow.Cells[columnindex]);
                }
                foreach (GridViewRow row in grdSizeOnColumn.Rows)
                {
                    if (tfield.ItemTemplate != null)
                    {
                        tfield.ItemTemplate.InstantiateIn(row.Cells[columnindex]);
                    }
                }

                if (tfield.FooterTemplate != null)
                {
                    tfield.FooterTemplate.InstantiateIn(grdSizeOnColumn.FooterRow.Cells[columnindex]);
                }

            }
        }
        // Data retrieving again because when controls are defines by databinding they are disappearing in postback. 
        string strCol = "";
        string strHeader = "";
        string strSingleHeader = "";
        // Builds the same group header as grdSizeOnColumn_RowDataBound, this time from the session
        // table and with both loops running through the last column.
        DataSet dsSizeOnColumnData = (DataSet)Session["dsSizeOnColumnData"];
        DataTable dtbData = dsSizeOnColumnData.Tables[0];
        DataSet dsSetting = (DataSet)Session["dsSetting"];
        String strEntryMode = dsSetting.Tables[0].Rows[0][5].ToString();

        GridViewRow HeaderRow = new GridViewRow(0, 0, DataControlRowType.Header, DataControlRowState.Insert);

        for (int i = 1; i < dtbData.Columns.Count; i++)
        {
            strCol = dtbData.Columns[i].ColumnName;
            if (i <= 1)
            {
                TableCell hd_cell = new TableCell();
                HeaderRow.Cells.Add(hd_cell);
            }
            else if (strSingleHeader != strCol.Substring(0, strCol.IndexOf("_")))
            {
                strSingleHeader = strCol.Substring(0, strCol.IndexOf("_"));
                TableCell hd_cell = new TableCell();
                hd_cell.Text = strSingleHeader;
                if (strEntryMode == "16")
                {
                    hd_cell.ColumnSpan = 2;
                }
                hd_cell.HorizontalAlign = HorizontalAlign.Center;
                HeaderRow.Cells.Add(hd_cell);
            }
        }

        for (int i = 0; i < dtbData.Columns.Count; i++)
        {
            strHeader = dtbData.Columns[i].ColumnName;
            if (i > 1)
            {
                strCol = strHeader;
                strSingleHeader = strCol.Substring(0, strCol.IndexOf("_"));
                TableCell hd_cell = grdSizeOnColumn.HeaderRow.Cells[i];
                hd_cell.Text = strHeader.Substring(strCol.IndexOf("_") + 1);
            }
        }
        grdSizeOnColumn.Controls[0].Controls.RemoveAt(1);//to remove Headers before adding new.
        grdSizeOnColumn.Controls[0].Controls.AddAt(0, HeaderRow);

    }
    protected void rblSelection_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Switches the party list between distributors (index 0) and customers. The label text
        // comes from getLabelName. ddlDistCust is rebound using the same user-area filter as
        // Page_Load, and the prompt goes in at index 0. Grids and session state are left as they
        // are.
        if (rblSelection.SelectedIndex == 0)
        {
            lblDistCust.Text = "Distributor";
            lblDistCust.Text = genObj.getLabelName("DISTRIBUTOR");
            Query = "select Pdistributor.DistributorId as DistributorId,Distributor from DistributorSalesEntrySettings join Pdistributor on ModuleType = 1 and PDistributor.DistributorId = DistributorSalesEntrySettings.DistributorId and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + Session["LoginId"] + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) order by Distributor";
            ddlDistCust.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDistCust.DataTextField = "Distributor";
            ddlDistCust.DataValueField = "DistributorId";
            ddlDistCust.DataBind();

            ddlDistCust.Items.Insert(0, "Select " + lblDistCust.Text.Substring(0, lblDistCust.Text.Length - 2));
        }
        else
        {
            lblDistCust.Text = "Customer";
            lblDistCust.Text = genObj.getLabelName("PARTY");
            // Customers come from RetailerSalesEntrySettings joined to PCustomer with ModuleType 1
            // and the same user-area filter, listed by Party with CustomerId as value.
            Query = "select PCustomer.CustomerId as CustomerId,Party from RetailerSalesEntrySettings join PCustomer on ModuleType = 1 and PCustomer.CustomerId = RetailerSalesEntrySettings.CustomerId and PCustomer.AREAID in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + Session["LoginId"] + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) order by party";
            ddlDistCust.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDistCust.DataTextField = "Party";
            ddlDistCust.DataValueField = "CustomerId";
            ddlDistCust.DataBind();

            ddlDistCust.Items.Insert(0, "Select " + lblDistCust.Text.Substring(0, lblDistCust.Text.Length - 2));
        }
    }
}
