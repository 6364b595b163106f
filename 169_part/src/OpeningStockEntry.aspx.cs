/*
 * Lets a user pick a distributor, division, unit of measure and inventory option, loads that
 * distributor's items into a grid through a stored procedure, and saves the entered case and
 * bottle counts as opening stock rows. Page_Load creates and opens the shared ODBC connection
 * field on every request, closes it again, and fills the dropdowns only on the first visit. The
 * button handlers run after Page_Load and reopen that same connection, closing it in their finally
 * blocks. btnOk_Click fills the grid; btnUpdate_Click reads the grid cells and text boxes back,
 * prices each edited item and inserts the rows inside one transaction. Changing the unit or
 * inventory option empties the grid, so rows loaded under other settings cannot be saved.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using System.Data.Odbc;
using System.Web.Configuration;

using System.Data.SqlClient;
using System.Data.OleDb;

public partial class OpeningStockEntry : System.Web.UI.Page, IRequiresSessionState
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Created anew in Page_Load on each request; the click handlers only call Open and Close on
    /// it, so they depend on Page_Load having run first.
    /// </summary>
    System.Data.Odbc.OdbcConnection con;
    String strLoginId = "";
    System.Data.DataTable dtCr;
    string query;
    string strAreaId = "";
    System.Data.DataSet dsCriteria;
    int NextMonth;
    int FirstMonth;
    string connection;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)(Session["LoginId"]);
        strAreaId = (string)(Session["UserAreaID"]);

        try
        {
            connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];


            // A ConnectionTimeout of 0 makes the open wait with no time limit.
            con = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            NextMonth = FirstMonth + 2;
            if (!this.Page.IsPostBack)
            {
                query = "";
                // Keeps distributors whose area has an AreaParentId containing one of the user's
                // mapped area ids as a substring. The login id is concatenated into the SQL, so
                // single quotes are doubled and a null id becomes empty.
                query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + (strLoginId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", query);
                dtCr = dsCriteria.Tables["Distributor"];
                // The same session key is overwritten below with the division table, so after the
                // first load it holds divisions.
                Session["dtCra"] = dtCr;
                ddlDistributor.DataSource = dtCr;
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataBind();

                query = "";
                query = "select distinct DivisionId, Division from PItem ";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Division", query);
                dtCr = dsCriteria.Tables["Division"];
                Session["dtCra"] = dtCr;
                ddlDivision.DataSource = dtCr;
                ddlDivision.DataTextField = "Division";
                ddlDivision.DataValueField = "DivisionId";
                ddlDivision.DataBind();
                // Insert(int, string) makes an item whose text and value are both "All " plus the
                // whole label text, because Substring from 0 over the full length returns the
                // entire string. btnOk_Click compares the selected value with this same string to
                // detect "all divisions".
                ddlDivision.Items.Insert(0, "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length));


                query = "";
                query = "select distinct Id, UOMDescription from UOMMaster where ConvToBase <>'0' ";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "UOM", query);
                dtCr = dsCriteria.Tables["UOM"];
                ddlUOM.DataSource = dtCr;
                ddlUOM.DataTextField = "UOMDescription";
                ddlUOM.DataValueField = "Id";
                ddlUOM.DataBind();
                // The "ReportingUOM" entry with value "0" goes on top. SelectedIndex 1 then makes
                // the first unit from UOMMaster the default; with no UOM rows, index 1 is out of
                // range and the catch below logs the error.
                ListItem li = new ListItem("ReportingUOM", "0");
                ddlUOM.Items.Insert(0, li);
                ddlUOM.SelectedIndex = 1;

                // Formatted as day, abbreviated month name and four-digit year separated by
                // slashes, the same text later sent to the stored procedure and the inserts.
                txtOpeningDate.Text = (DateTime.Now).Date.ToString("dd/MMM/yyyy");
                System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand("select UOMDescription from UOMMaster where ConvToBase='1'", con);
                // When no row matches, ExecuteScalar returns null and ToString throws, so the
                // remaining setup below is skipped and only logged.
                string UOM1 = cmd.ExecuteScalar().ToString();
                cmd = new System.Data.Odbc.OdbcCommand("select UOMDescription from UOMMaster where ConvToBase='PItem.BPC'", con);
                string UOM2 = cmd.ExecuteScalar().ToString();


                dgDistItemOpeningStock.Columns[6].HeaderText = "Req. Stock";

                string[] arrPosDates = null;
                // The ConsiderReportDate setting holds a comma-separated list; each entry becomes
                // an option whose value is its position, so "A,B" yields A with "0" and B with
                // "1". btnOk_Click sends the selected index to the procedure, and btnUpdate_Click
                // maps index 0 to OPENINGSTOCK and any other index to OPENINGSTOCKTPWISE.
                System.Data.Odbc.OdbcCommand cmds = new System.Data.Odbc.OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", con);
                string isDistPostOption = cmds.ExecuteScalar().ToString();
                string strPosDates = isDistPostOption.ToString();
                {
                    arrPosDates = strPosDates.Split(',');
                    for (int nI = 0; nI < arrPosDates.Length; nI++)
                    {
                        ddlInvTP.Items.Add(new ListItem(arrPosDates[nI], nI.ToString()));
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // Errors are logged and swallowed, so the page still renders with whatever controls
            // were bound before the failure.
            exp.WriteToLog("OpeningStockEntry.aspx.cs :Page_Load ", ex.ToString());

        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    protected void btnOk_Click(object sender, EventArgs e)
    {
        try
        {
            // An empty date only shows a message; no query is run and the grid is left as it was.
            if (txtOpeningDate.Text != "")
            {
                con.Open();
                DataSet ds = new DataSet();
                System.Data.Odbc.OdbcDataAdapter da;
                // For "all divisions" the division slot is sent as the literal '' in the SQL text.
                // ODBC placeholders are positional, so the parameter names are ignored and the
                // order of AddWithValue calls must match the question marks.
                if (ddlDivision.SelectedValue.ToString() == "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length))
                {
                    da = new System.Data.Odbc.OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItem ?,?,'',?,?", con);
                    da.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    da.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                    da.SelectCommand.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue.ToString());
                    // The inventory option goes in as its index, not its text.
                    da.SelectCommand.Parameters.AddWithValue("@InvTP", ddlInvTP.SelectedIndex);
                }
                else
                {
                    da = new System.Data.Odbc.OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItem ?,?,?,?,?", con);
                    da.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    da.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                    da.SelectCommand.Parameters.AddWithValue("@DivisionId", ddlDivision.SelectedValue.ToString());
                    da.SelectCommand.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue.ToString());
                    da.SelectCommand.Parameters.AddWithValue("@InvTP", ddlInvTP.SelectedIndex);
                }
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                // Columns 7 to 11 are hidden, but btnUpdate_Click reads cells 8 to 11 and the
                // PreRender handler reads cell 11 by position, so the column order must not
                // change.
                dgDistItemOpeningStock.Columns[3].Visible = true;
                dgDistItemOpeningStock.Columns[4].Visible = true;
                dgDistItemOpeningStock.Columns[5].Visible = true;
                dgDistItemOpeningStock.Columns[8].Visible = false;
                dgDistItemOpeningStock.Columns[9].Visible = false;
                dgDistItemOpeningStock.Columns[10].Visible = false;
                dgDistItemOpeningStock.Columns[11].Visible = false;
                dgDistItemOpeningStock.Columns[7].Visible = false;
                dgDistItemOpeningStock.DataSource = ds.Tables[0];
                dgDistItemOpeningStock.DataBind();
                lblSaveMessage.Text = "";
                // Re-enables saving, which a successful save turns off.
                btnUpdate.Enabled = true;
            }
            else
            {
                lblMessage.Text = "Select Date";
            }

        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("OpeningStockEntry.aspx.cs :Page_Load ", ex.ToString());

        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        TextBox c, b;
        string id;
        string ItemDescription;
        string BaseUOM;
        string BottlesConv;
        decimal StockQty = 0;
        decimal tcases = 0;
        decimal tbottles = 0;
        decimal saleValue = 0;
        decimal rate = 0;
        OdbcCommand cm1;
        string strSql = "";
        DataTable dtGetPriceRate = new System.Data.DataTable();
        string saleQuery = "";
        string areaid = string.Empty;
        DataSet ds = new DataSet();
        string distTable = string.Empty;
        OdbcTransaction trans = null;
        try
        {
            // Index 0 of the inventory option writes to OPENINGSTOCK; every other index writes to
            // OPENINGSTOCKTPWISE.
            if (ddlInvTP.SelectedIndex == 0)
            {
                distTable = "OPENINGSTOCK";
            }
            else {
                distTable = "OPENINGSTOCKTPWISE";
            }
            
            
            con.Open();
            // Every insert below shares this transaction, and it is committed only after the whole
            // grid has been processed.
            trans = con.BeginTransaction();
            foreach (DataGridItem dgItem in dgDistItemOpeningStock.Items)
            {
                // Cell positions follow the grid columns: 8 item id, 5 description, 10 base unit
                // formula, 2 bottles per case, 3 volume, 1 MRP.
                id = dgItem.Cells[8].Text.ToString();
                string td = dgItem.Cells[9].Text.ToString();
                ItemDescription = dgItem.Cells[5].Text;
                c = (TextBox)dgItem.FindControl("txtCases");
                b = (TextBox)dgItem.FindControl("txtBottles");
                BaseUOM = dgItem.Cells[10].Text;
                BottlesConv = dgItem.Cells[2].Text;
                string volume = dgItem.Cells[3].Text;
                string MRP = dgItem.Cells[1].Text;
                // A row is skipped when both boxes are empty.
                if (c.Text != "" || b.Text != "")
                {
                    string s = BaseUOM;
                    saleQuery = c.Text;
                    if (saleQuery.Equals(""))
                    {
                        saleQuery = "0";
                    }

                    s = s.Replace("SALEQUANTITY", saleQuery);
                    s = s.Replace("PITEM.BPC", BottlesConv);
                    s = s.Replace("PITEM.VOLUME", volume);
                    // Total bottles equal cases times bottles per case plus loose bottles; for
                    // example 2 cases at 12 per case plus 3 bottles gives 27. An empty box counts
                    // as 0.
                    tcases = (Convert.ToDecimal(saleQuery) * Convert.ToDecimal(BottlesConv))
                        + Convert.ToDecimal(b.Text == "" ? "0" : b.Text);
                }
                // Takes the number between the first '(' and the first ')' of the description, so
                // "Item (24)" gives 24. This runs for every row, including skipped ones, so a
                // description without parentheses makes Substring throw and rolls back the whole
                // save.
                int startIndex = ItemDescription.IndexOf('(') + 1;
                int endIndex = ItemDescription.IndexOf(')');
                int length = endIndex - startIndex;
                tbottles = Convert.ToDecimal(ItemDescription.Substring(startIndex, length));
                // Trimmed here, so input that is only spaces does not produce an insert.
                if (c.Text.Trim() != "" || b.Text.Trim() != "")
                {
                    areaid = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select areaid from PDistributor where distributorid ='" + ddlDistributor.SelectedValue.ToString().Replace("'", "''") + "'");
                    // Unions price lists valid on the opening date that are assigned either to the
                    // distributor's area or its parent areas (group AREA) or to the distributor
                    // itself (group DISTRIBUTOR). An empty ToDate counts as open until today. The
                    // row with the highest Sequence wins.
                    saleQuery = "select distinct top 1 * from( " +
                                             "select PriceListMaster.id,itemid,rateperunit, " +
                                                    "groupid,subgroupid,fromdate,todate,PriceListMaster.Sequence from PriceListMaster,PriceListDetails," +
                                                    "AreaPriceList where AreaPriceList.PriceListID=PriceListMaster.ID and PriceListDetails.PriceListID=PriceListMaster.ID and itemid='" + id.Replace("'", "''") + "'" +
                                                    " and groupid='AREA' and SubGroupID in(select AREACODE from fnGetUserAreaParent('" + (areaid ?? "").Replace("'", "''") + "')) " +
                                                     "and '" + txtOpeningDate.Text.Replace("'", "''") + "' " +
                                                     "between FromDate and case when ToDate = '' then getdate() else ToDate end union " +
                                            "select PriceListMaster.id,itemid,rateperunit, " +
                                                    "groupid,subgroupid,fromdate,todate,PriceListMaster.Sequence from PriceListMaster,PriceListDetails," +
                                                    "AreaPriceList where AreaPriceList.PriceListID=PriceListMaster.ID and PriceListDetails.PriceListID=PriceListMaster.ID and itemid='" + id.Replace("'", "''") + "'" +
                                                    " and groupid='DISTRIBUTOR' and SubGroupID in('" + ddlDistributor.SelectedValue.ToString().Replace("'", "''") + "')" +
                                                     "and '" + txtOpeningDate.Text.Replace("'", "''") + "' " +
                                                    "between FromDate and case when ToDate = '' then " +
                                                    "getdate() else ToDate end) as A order by A.Sequence desc";
                    ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", saleQuery);
                    // Continuing the example, 27 bottles entered minus 24 from the description
                    // stores a quantity of 3.
                    StockQty = (tcases - tbottles);
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        // With a rate of 10, the stored value is 3 × 10 = 30. The price list id,
                        // rate and value are written into the SQL text, and the table name comes
                        // from the inventory option above.
                        rate = Convert.ToDecimal(ds.Tables[0].Rows[0]["rateperunit"]);
                        saleValue = StockQty * rate;
                        saleQuery = "INSERT INTO " + distTable + " values(?,?,?,?,convert(varchar(10),getdate(),120)," + Convert.ToInt32(ds.Tables[0].Rows[0]["id"]) + "," + rate + "," + saleValue + ")";
                    }
                    else
                    {
                        // When no price list matches, the price list id, rate and value are stored
                        // as 0.
                        saleQuery = "INSERT INTO " + distTable + " values(?,?,?,?,convert(varchar(10),getdate(),120),0,0,0)";
                    }
                    cm1 = new System.Data.Odbc.OdbcCommand(saleQuery, con);
                    cm1.Transaction = trans;
                    // These four values fill the positional placeholders in order: distributor,
                    // item, opening date, quantity. The fifth column takes the server's current
                    // date in yyyy-mm-dd form.
                    cm1.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    cm1.Parameters.AddWithValue("@ItemId", id);
                    cm1.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                    cm1.Parameters.AddWithValue("@StockQty", StockQty.ToString());
                    cm1.ExecuteNonQuery();
                    // Set after each insert, so the message appears only if at least one row was
                    // saved.
                    lblSaveMessage.Text = "Updated Successfully";
                    btnUpdate.Enabled = false;
                }
            }
            trans.Commit();
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("OpeningStockEntry.aspx.cs :Page_Load ", ex.ToString());
            // A failure during rollback is swallowed, so the error logged above is the one kept.
            // The button stays enabled so the user can retry.
            if (trans != null)
            {
                try { trans.Rollback(); }
                catch (System.Exception) { }
            }
            lblSaveMessage.Text = "Update failed";
            btnUpdate.Enabled = true;
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }


    }
    /// <summary>
    /// Runs just before rendering, after any rebinding in the click handlers. With unit value "2"
    /// it disables the bottles box, and with "1" the cases box, on rows whose cell 11 is "0". Any
    /// other unit leaves both boxes enabled.
    /// </summary>
    protected void dgDistItemOpeningStock_PreRender(object sender, EventArgs e)
    {
        TextBox c, b;
        if (ddlUOM.SelectedValue.Equals("2"))
        {
            foreach (DataGridItem dgItem in dgDistItemOpeningStock.Items)
            {
                b = (TextBox)dgItem.FindControl("txtBottles");
                if (dgItem.Cells[11].Text.Equals("0"))
                {
                    b.Enabled = false;
                }
            }
        }
        else if (ddlUOM.SelectedValue.Equals("1"))
        {
            foreach (DataGridItem dgItem in dgDistItemOpeningStock.Items)
            {
                c = (TextBox)dgItem.FindControl("txtCases");
                if (dgItem.Cells[11].Text.Equals("0"))
                {
                    c.Enabled = false;
                }
            }
        }
    }
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        ResetDataGrid();
    }
    /// <summary>
    /// Binding null empties the grid's Items, so btnUpdate_Click has nothing to save until
    /// btnOk_Click loads the grid again.
    /// </summary>
    void ResetDataGrid()
    {
        dgDistItemOpeningStock.DataSource = null;
        dgDistItemOpeningStock.DataBind();
    }
    protected void ddlInvTP_SelectedIndexChanged(object sender, EventArgs e)
    {
        ResetDataGrid();
    }
}
