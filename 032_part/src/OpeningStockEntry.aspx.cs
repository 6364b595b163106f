/*
 * Lets a user enter opening stock per distributor and item, priced from the price lists that apply
 * on the opening date. On first load it fills the distributor, division, UOM and inventory-type
 * lists. btnOk runs prPostedDailyStockAndSalesDistItem and binds the result to the grid. btnUpdate
 * then reads each row that has input back from the grid cells and inserts it inside one
 * transaction. Each request builds the shared con in Page_Load and closes it there, and every
 * handler reopens it. Changing UOM or inventory type empties the grid, so rows bound under the old
 * setting cannot be saved.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using AjaxControlToolkit;
using System.Data.SqlClient;
public partial class OpeningStockEntry : System.Web.UI.Page
{
    #region Global Manipulations
    GenClass genObj = new GenClass();
    /// <summary>
    /// Created in every Page_Load and closed in its finally, so the click handlers must reopen it
    /// before use.
    /// </summary>
    OdbcConnection con;
    DataTable dtCr;
    Export exp = new Export();
    string query;
    DataSet dsCriteria;
    int NextMonth;
    int FirstMonth;
    string connection;
    string strLoginId = "";
    string strAreaId = "";
    #endregion
    #region Methods
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing session key gives null here, which EscapeSql turns into an empty string in the
        // queries.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // Zero removes the connection wait limit.
            con.ConnectionTimeout = 0;
            con.Open();
            NextMonth = FirstMonth + 2;
            if (!this.Page.IsPostBack)
            {
                query = "";
                // Lists distributors in any area whose AreaParentId contains, by LIKE substring
                // match, an area id mapped to the logged-in user.
                query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", query);
                dtCr = dsCriteria.Tables["Distributor"];
                // Session["dtCra"] is overwritten a few lines down, so after the load it holds the
                // division table.
                Session["dtCra"] = dtCr;
                ddlDistributor.DataSource = dtCr;

                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataBind();

                query = "";
                query = "select distinct DivisionId, Division from PItem ";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Division", query);
                dtCr = dsCriteria.Tables["Division"];
                Session["dtCra"] = dtCr;
                ddlDivision.DataSource = dtCr;

                ddlDivision.DataTextField = "Division";
                ddlDivision.DataValueField = "DivisionId";
                ddlDivision.DataBind();
                // Substring(0, Length) is the whole label text, so a label "Division" gives the
                // item "All Division". That item's text is also its value, and btnOk compares
                // against it to drop the division filter.
                ddlDivision.Items.Insert(0, "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length));
                query = string.Empty;
                query = "select distinct Id, UOMDescription from UOMMaster where ConvToBase <>'0' ";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOM", query);
                dtCr = dsCriteria.Tables["UOM"];
                ddlUOM.DataSource = dtCr;
                ddlUOM.DataTextField = "UOMDescription";
                ddlUOM.DataValueField = "Id";
                ddlUOM.DataBind();
                // The reporting UOM is listed first with value "0". SelectedIndex 1 then selects
                // the first UOM read from the database as the default.
                ListItem iReporting = new ListItem("ReportingUOM", "0");
                ddlUOM.Items.Insert(0, iReporting);
                ddlUOM.SelectedIndex = 1;
                txtOpeningDate.Text = DateTime.Now.Date.ToString("dd/MMM/yyyy");
                OdbcCommand cmdB = new OdbcCommand("select UOMDescription from UOMMaster where ConvToBase='1'", con);
                // If no row matches, ExecuteScalar returns null and ToString throws. The catch
                // then logs it, and the grid header and inventory-type list below are never set
                // up.
                String strBaseUOM = cmdB.ExecuteScalar().ToString();
                OdbcCommand cmdR = new OdbcCommand("select UOMDescription from UOMMaster where ConvToBase='PItem.BPC'", con);
                String strReportingUOM = cmdR.ExecuteScalar().ToString();


                dgDistItemOpeningStock.Columns[6].HeaderText = "Req. Stock";
                String[] strArr = null;
                string sqlIn = "select Name from SETTINGS where Id= 'ConsiderReportDate'";
                OdbcCommand cmdIn = new OdbcCommand(sqlIn, con);
                string userName = cmdIn.ExecuteScalar().ToString();
                // The setting is a comma-separated list, and each piece becomes an item whose
                // value is its position. For example, "A,B" gives A=0 and B=1.
                strArr = userName.ToString().Split(',');
                int iIndex = 0;
                for (iIndex = 0; iIndex < strArr.Length; iIndex++)
                {
                    ddlInvTP.Items.Add(new ListItem(strArr[iIndex], iIndex.ToString()));
                }
            }
        }
        catch (Exception ex)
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
    #endregion
    #region BtnClick
    protected void btnOk_Click(object sender, EventArgs e)
    {
        try
        {
            if (txtOpeningDate.Text != "")
            {
                con.Open();
                DataSet _objDs = new DataSet();
                OdbcDataAdapter _objDA;
                // The "All" item sends an empty literal as the third procedure argument instead of
                // a division id.
                if (ddlDivision.SelectedValue.ToString() == "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length))
                {
                    _objDA = new OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItem ?,?,'',?,?", con);
                    // ODBC binds '?' markers by position, so the order of these AddWithValue calls
                    // matters and the names are ignored.
                    _objDA.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    _objDA.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                    _objDA.SelectCommand.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue.ToString());
                    // The position of the selected type is sent, not its text.
                    _objDA.SelectCommand.Parameters.AddWithValue("@InvTP", ddlInvTP.SelectedIndex);
                    // Zero lets the procedure run without a time limit.
                    _objDA.SelectCommand.CommandTimeout = 0;
                    _objDA.Fill(_objDs);
                }
                else
                {
                    _objDA = new OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItem ?,?,?,?,?", con);
                    _objDA.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    _objDA.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                    _objDA.SelectCommand.Parameters.AddWithValue("@DivisionId", ddlDivision.SelectedValue.ToString());
                    _objDA.SelectCommand.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue.ToString());
                    _objDA.SelectCommand.Parameters.AddWithValue("@InvTP", ddlInvTP.SelectedIndex);
                    _objDA.SelectCommand.CommandTimeout = 0;
                    _objDA.Fill(_objDs);
                }               
                // btnUpdate and the PreRender handler read cells 1–3, 5 and 8–11 by position, so
                // the grid column order must match these indexes.
                dgDistItemOpeningStock.Columns[3].Visible = true;
                dgDistItemOpeningStock.Columns[4].Visible = true;
                dgDistItemOpeningStock.Columns[5].Visible = true;
                dgDistItemOpeningStock.Columns[8].Visible=false;
                dgDistItemOpeningStock.Columns[9].Visible = false;
                dgDistItemOpeningStock.Columns[10].Visible = false;
                dgDistItemOpeningStock.Columns[11].Visible = false;
                dgDistItemOpeningStock.Columns[7].Visible = false;
                // Only the first result set of the procedure is shown.
                dgDistItemOpeningStock.DataSource = _objDs.Tables[0];
                dgDistItemOpeningStock.DataBind();
                lblSaveMessage.Text = "";
                // Saving becomes possible only after rows are loaded; a successful save disables
                // it again.
                btnUpdate.Enabled = true;
            }
            else
            {
                lblMessage.Text = "Select Date";
            }
        }
        catch (Exception ex)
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
        string strBottles;
        string strCases;
        string strPrdCode;
        TextBox _txtBottles, _txtCases;
        string strConsiderReportDate;
        decimal decTotal = new decimal(0);
        decimal decINRepDate = new decimal(0);
        decimal decTotalConfigQty = new decimal(0);
        decimal decRate = new decimal(0);
        decimal decValue = new decimal(0);
        OdbcCommand cmd;
        string sql = "";
        DataTable DT = new DataTable();
        string strDistributorAreaId = string.Empty;
        DataSet pricelist = new DataSet();
        string strTablename = string.Empty;
        OdbcTransaction tran = null;
        try
        {
            // The first inventory type saves to OPENINGSTOCK, and any other saves to
            // OPENINGSTOCKTPWISE.
            if (ddlInvTP.SelectedIndex == 0)
            {
                strTablename = "OPENINGSTOCK";
            }
            else
            {
                strTablename = "OPENINGSTOCKTPWISE";
            }
            con.Open();
            // All inserts share this transaction, so the save is committed as a whole or rolled
            // back as a whole.
            tran = con.BeginTransaction();
            foreach (DataGridItem _dgi in dgDistItemOpeningStock.Items)
            {
                strPrdCode = _dgi.Cells[8].Text;
                strConsiderReportDate = _dgi.Cells[9].Text;
                // Reads the number between the first '(' and ')' in cell 5. For "10 (24)", start
                // is 4, end is 6 and length is 2, giving 24. Text without parentheses makes
                // Substring throw, and the save rolls back.
                int indexOfStart = _dgi.Cells[5].Text.IndexOf('(') + 1;
                int indexOfEnd = _dgi.Cells[5].Text.IndexOf(')');
                int length = indexOfEnd - indexOfStart;
                decINRepDate = Convert.ToDecimal(_dgi.Cells[5].Text.Substring(indexOfStart, length));                            
                _txtCases = (TextBox)_dgi.FindControl("txtCases");
                _txtBottles = (TextBox)_dgi.FindControl("txtBottles");
                strBottles = _dgi.Cells[10].Text;
                // Cell 2 holds the units per case that multiply the cases entered.
                String strBPC = _dgi.Cells[2].Text;
                string strVolume = _dgi.Cells[3].Text; ;
                string strUOM = _dgi.Cells[1].Text;

                // Rows with both boxes empty are skipped, and decTotalConfigQty then keeps the
                // previous row's value unused.
                if (_txtCases.Text != "" || _txtBottles.Text != "")
                {
                    strCases = _txtCases.Text;
                    if (strCases.Equals(""))
                    {
                        strCases = "0";
                    }
                    // The cases at their BPC plus the loose bottles entered. Example: 3 cases at
                    // BPC 12 and 4 bottles is 40 units.
                    decTotalConfigQty = Convert.ToDecimal(strCases) * Convert.ToDecimal(strBPC)
                        + Convert.ToDecimal(_txtBottles.Text == "" ? "0" : _txtBottles.Text);
                }

                if (_txtCases.Text.Trim() != "" || _txtBottles.Text.Trim() != "")
                {
                    // Finds the distributor's area, whose parent chain the price query matches
                    // against area-level lists.
                    strDistributorAreaId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select areaid from PDistributor where distributorid ='" + EscapeSql(ddlDistributor.SelectedValue.ToString()) + "'");
                    // Combines area price lists for the area's parents with lists for this
                    // distributor, keeping only those active on the opening date. An empty ToDate
                    // counts as open until now. TOP 1 by descending Sequence picks one list.
                    sql = "select distinct top 1 * from(" +
                              "select PriceListMaster.id,itemid,rateperunit, groupid,subgroupid,fromdate,todate,PriceListMaster.Sequence from PriceListMaster,PriceListDetails,AreaPriceList " +
                              "where AreaPriceList.PriceListID=PriceListMaster.ID and PriceListDetails.PriceListID=PriceListMaster.ID and itemid='" + EscapeSql(strPrdCode) + "' and groupid='AREA' and " +
                              "SubGroupID in(select AREACODE from fnGetUserAreaParent('" + EscapeSql(strDistributorAreaId) + "')) and '" + EscapeSql(txtOpeningDate.Text) + "' between FromDate and case when ToDate = '' then getdate() else ToDate end " +
                              "union " +
                              "select PriceListMaster.id,itemid,rateperunit, groupid,subgroupid,fromdate,todate,PriceListMaster.Sequence from PriceListMaster,PriceListDetails,AreaPriceList " +
                              "where AreaPriceList.PriceListID=PriceListMaster.ID and PriceListDetails.PriceListID=PriceListMaster.ID and itemid='" + EscapeSql(strPrdCode) + "' and groupid='DISTRIBUTOR' and " +
                              "SubGroupID in('" + EscapeSql(ddlDistributor.SelectedValue.ToString()) + "')and '" + EscapeSql(txtOpeningDate.Text) + "' between FromDate and case when ToDate = '' then getdate() else ToDate end" +
                              ") as A order by A.Sequence desc";

                    pricelist = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sql);
                    // Stores the entered quantity less the reported quantity. For example, 40
                    // entered and 24 reported saves 16; a smaller entry gives a negative value.
                    decTotal = decTotalConfigQty - decINRepDate;
                    if (pricelist != null && pricelist.Tables[0].Rows.Count > 0)
                    {
                        decRate = Convert.ToDecimal(pricelist.Tables[0].Rows[0]["rateperunit"]);
                        // For example, 16 units at a rate of 2.5 gives 40.
                        decValue = decTotal * decRate;
                        // The positional values are distributor, item, opening date, quantity,
                        // today's date as yyyy-mm-dd, price list id, rate and value. The table
                        // name is always one of the two literals chosen above.
                        sql = "INSERT INTO " + strTablename + " values(?,?,?,?,convert(varchar(10),getdate(),120),?,?,?)";
                        cmd = new OdbcCommand(sql, con);
                        // Adds the first four positional values; the price values must be added
                        // after them.
                        AddOpeningStockParameters(cmd, strPrdCode, decTotal);
                        cmd.Parameters.AddWithValue("@PriceListId", Convert.ToInt32(pricelist.Tables[0].Rows[0]["id"]));
                        cmd.Parameters.AddWithValue("@Rate", decRate.ToString());
                        cmd.Parameters.AddWithValue("@Value", decValue.ToString());
                    }
                    else
                    {
                        // Without a matching price list, the price list id, rate and value are
                        // stored as zero.
                        sql = "INSERT INTO " + strTablename + " values(?,?,?,?,convert(varchar(10),getdate(),120),0,0,0)";
                        cmd = new OdbcCommand(sql, con);
                        AddOpeningStockParameters(cmd, strPrdCode, decTotal);
                    }
                    // A command on a connection with an open transaction must be enlisted in it
                    // before it can run.
                    cmd.Transaction = tran;
                    cmd.ExecuteNonQuery();
                    // A failed insert jumps to the catch, which rolls back the rows already
                    // written in this save.
                    lblSaveMessage.Text = "Updated Successfully";
                    // Disabling the button after a row is written keeps the same grid from being
                    // saved twice.
                    btnUpdate.Enabled = false;
                }
            }
            // When no row had input, this commits nothing and the message is left unchanged.
            tran.Commit();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OpeningStockEntry.aspx.cs :Page_Load ", ex.ToString());
            if (tran != null)
            {
                // Rollback errors are ignored so the failure message below is still shown.
                try { tran.Rollback(); } catch (Exception) { }
            }
            lblSaveMessage.Text = "Update failed; no rows were saved.";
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

    #endregion
    #region Databound

    protected void dgDistItemOpeningStock_PreRender(object sender, EventArgs e)
    {
        TextBox txtOpeningBottle, txtOpeningCase;
        // With UOM value "2", the bottles box is disabled on rows whose cell 11 is "0"; with "1",
        // the cases box is. Any other UOM leaves both boxes enabled. This runs on every render of
        // the grid.
        if (ddlUOM.SelectedValue.Equals("2"))
        {
            foreach (DataGridItem _dgi in dgDistItemOpeningStock.Items)
            {
                txtOpeningBottle = (TextBox)_dgi.FindControl("txtBottles");
                if(_dgi.Cells[11].Text.Equals("0"))
                {
                    txtOpeningBottle.Enabled = false;
                }
            }

        }
        else if (ddlUOM.SelectedValue.Equals("1"))
        {
            foreach (DataGridItem _dgi in dgDistItemOpeningStock.Items)
            {
                txtOpeningCase = (TextBox)_dgi.FindControl("txtCases");
                if (_dgi.Cells[11].Text.Equals("0"))
                {
                    txtOpeningCase.Enabled = false;
                }
            }

        }
    }
    #endregion

    /// <summary>
    /// Clears the grid so quantities bound under the previous UOM cannot be saved under the new
    /// one.
    /// </summary>
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        ResetDataGrid();
    }

    void ResetDataGrid()
    {
        dgDistItemOpeningStock.DataSource = null;
        dgDistItemOpeningStock.DataBind();
    }

    /// <summary>
    /// Clears the grid because the inventory type decides both the loaded rows and the table saved
    /// to.
    /// </summary>
    protected void ddlInvTP_SelectedIndexChanged(object sender, EventArgs e)
    {
        ResetDataGrid();
    }

    /// <summary>
    /// Adds the first four positional INSERT values in column order, taking distributor and date
    /// from the form.
    /// </summary>
    void AddOpeningStockParameters(OdbcCommand cmd, string strPrdCode, decimal decTotal)
    {
        cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
        cmd.Parameters.AddWithValue("@ItemId", strPrdCode);
        cmd.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
        cmd.Parameters.AddWithValue("@Quantity", decTotal.ToString());
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal; null becomes an empty
    /// string.
    /// </summary>
    string EscapeSql(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
}
