/*
 * Records opening stock per item for a distributor. Page_Load first checks the user's right to
 * this page's URL, then on the first request fills the distributor, division, UOM and InvTP lists.
 * btnOk_Click runs a stored procedure that returns the distributor's items with their expected
 * stock and binds them to the grid, where the user types cases and bottles. btnUpdate_Click turns
 * each filled row into a difference from expected stock, prices it from the best matching price
 * list and inserts it, inside one transaction, into one of two tables chosen by the InvTP list.
 * The con field is created in Page_Load and reopened by both button handlers, so they rely on
 * Page_Load having run first in the same request; changing UOM or InvTP clears the grid, so rows
 * must be fetched again before saving.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace pridaTia
{
    public partial class OpeningStockEntry : System.Web.UI.Page
    {
        /// <summary>
        /// Fills the division and UOM lists from plain query strings; the page's own FillCombo
        /// below handles the parameterized distributor and price commands.
        /// </summary>
        GenClass genObj = new GenClass();
        /// <summary>
        /// Log writer. Inside btnUpdate_Click's try block the name exp is hidden by a decimal
        /// local, so there only the catch reaches this field.
        /// </summary>
        Export exp = new Export();
        string strLoginId = "";
        /// <summary>
        /// Shared command. Page_Load uses it for the distributor list, and btnUpdate_Click reuses
        /// and then replaces it per row, so its text, parameters and connection change between
        /// uses.
        /// </summary>
        OdbcCommand odbcCommand = new OdbcCommand();
        /// <summary>
        /// Convert.ToBoolean returns false when the setting is absent (null), so the non-Okta login
        /// page is the default.
        /// </summary>
        Boolean IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Created in Page_Load on every request and left closed there; the button handlers open it
        /// again, so they need Page_Load to have got past the access check.
        /// </summary>
        OdbcConnection con;
        DataTable dtCr;
        string query;
        DataSet dsCriteria;
        /// <summary>
        /// Connection and commands used only by the URL access check at the start of Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cm;
        OdbcCommand cmdUrl;

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set when the URL check denies access. It lives on the page instance, so it starts false
        /// on each request. Event handlers run after Page_Load in the same request, test it and
        /// return, because con was never created in that case.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            //Check the Url is valid
            try
            {
                // The user is sent to the menu only when the page's URL is registered in
                // CONTROLMASTER and the user has no matching row in CONTROLACCESSRIGHTS; a URL not
                // registered at all is open to everyone.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                string curUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                string sqlUrl;

                sqlUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS ";
                sqlUrl = sqlUrl + "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and ";
                sqlUrl = sqlUrl + "CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(sqlUrl, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed from FilePath, so a page at the site root such as
                // /OpeningStockEntry.aspx is looked up as OpeningStockEntry.aspx, while a page
                // under a folder has the folder name joined to the file name.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = curUrl.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = curUrl.Replace("/", "");

                if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
                {
                    // Passing false and calling CompleteRequest skips the rest of the pipeline
                    // without throwing ThreadAbortException. The return below skips the rest of
                    // Page_Load.
                    Response.Redirect("Menu.aspx",false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                //end of checking the url
                conUrl.Close();
                exp.WriteToLog("OpeningStockEntry.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the check, such as a missing session LoginId or an unreachable
                // database, sends the user to a login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                { 
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("OpeningStockEntry.aspx.cs :Page Load ", ex.ToString());
            }

            strLoginId = (string)Session["LoginId"];
            try
            {
               

                    con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);

                    // A ConnectionTimeout of 0 makes opening wait without limit.
                    con.ConnectionTimeout = 0;
                    con.Open();
                    // Lists are filled only on the first request; postbacks do not refill them, so
                    // their items and selections carry over from what the page kept between
                    // requests.
                    if (!Page.IsPostBack)
                    {
                        query = "";
                        // Distributors are limited to areas whose AreaParentId text contains one
                        // of the user's mapped area ids, matched with LIKE; distinct keeps a
                        // distributor to one row when several mapped areas match it.
                        query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList" +
                         " ,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea" +
                         " where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                        odbcCommand.CommandText = query;
                        odbcCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;

                        // The page's own FillCombo runs the parameterized command on a connection
                        // of its own and names the result table Distributor, which the next line
                        // reads back.
                        dsCriteria = FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Distributor", odbcCommand);
                        dtCr = dsCriteria.Tables["Distributor"];
                        // The same session key is overwritten below by the division table, so
                        // after the first load it holds the division list.
                        Session["dtCra"] = dtCr;
                        ddlDistributor.DataSource = dtCr;
                        ddlDistributor.DataTextField = "Distributor";
                        ddlDistributor.DataValueField = "DistributorId";
                        ddlDistributor.DataBind();

                        query = "";
                        query = "select distinct DivisionId, Division from PItem ";
                        dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Division", query);
                        dtCr = dsCriteria.Tables["Division"];
                        Session["dtCra"] = dtCr;
                        ddlDivision.DataSource = dtCr;
                        ddlDivision.DataTextField = "Division";
                        ddlDivision.DataValueField = "DivisionId";
                        ddlDivision.DataBind();
                        // The first item's text and value are both "All " plus the whole label
                        // text (Substring from 0 to the full length copies it). btnOk_Click
                        // compares the selected value with this same string to send an empty
                        // division id.
                        ddlDivision.Items.Insert(0, "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length));
                        query = "";    
                        // Units whose ConvToBase is '0' are left out of the list.
                        query = "select distinct Id, UOMDescription from UOMMaster where ConvToBase <>'0' ";
                        dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UOM", query);// fill

                        dtCr = dsCriteria.Tables["UOM"];

                        ddlUOM.DataSource = dtCr;
                        ddlUOM.DataTextField = "UOMDescription";
                        ddlUOM.DataValueField = "Id";
                        ddlUOM.DataBind();

                        // A ReportingUOM item with value 0 is put first, but index 1, the first
                        // unit from the database, is preselected, which assumes UOMMaster returned
                        // at least one row.
                        ListItem lst = new ListItem("ReportingUOM", "0");
                        ddlUOM.Items.Insert(0, lst);
                        ddlUOM.SelectedIndex = 1;

                        // Defaults the date to today as day, three-letter month and four-digit
                        // year; this text is passed unchanged to the procedure, the price query
                        // and the inserts.
                        txtOpeningDate.Text = DateTime.Now.Date.ToString("dd/MMM/yyyy");


                        dgDistItemOpeningStock.Columns[6].HeaderText = "Req. Stock";
                        String[] fiscalDateNames = null;
                        // The ConsiderReportDate setting holds a comma-separated list of names,
                        // and each becomes an InvTP item whose value is its position: names A,B
                        // give A with value 0 and B with value 1. Index 0 later selects the
                        // OPENINGSTOCK table and any other index OPENINGSTOCKTPWISE. If the row is
                        // missing, ExecuteScalar returns null, ToString throws and the catch below
                        // only logs it.
                        OdbcCommand odbc = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", con);
                        string result = odbc.ExecuteScalar().ToString();
                        

                        string fiscalDateNamess = result.ToString();
                        fiscalDateNames = fiscalDateNamess.Split(new char[] { ',' });
                        for (int i = 0; i < fiscalDateNames.Length; i++)
                        {
                            ddlInvTP.Items.Add(new ListItem(fiscalDateNames[i], i.ToString()));
                        }
                    }
             
            }
            catch (Exception ex)
            {

                exp.WriteToLog("OpeningStockEntry.aspx.cs :Page_Load ", ex.ToString());
            }
            finally
            {
                // Closed after loading, but kept in the field for the button handlers of the same
                // request.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        protected void btnOk_Click(object sender, EventArgs e)
        {
            // Page_Load returns before creating con when access is denied, so this guard keeps the
            // handler from using it.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // An empty date shows a prompt instead of querying; any other date text is not
                // checked here and goes straight to the procedure.
                if (txtOpeningDate.Text != "")
                {

                    con.Open();
                    DataSet ds = new DataSet();
                    OdbcDataAdapter Adapter;
                    string query;
                    query = string.Empty;
                    
                    // A fresh command replaces the shared field so no parameters from Page_Load
                    // are carried over.
                    odbcCommand = new OdbcCommand();
                    if (ddlDivision.SelectedValue.ToString() == "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length))
                    {
                        // ODBC binds the ? markers by position, not by parameter name, so the five
                        // parameters must stay in this order: distributor, date, division, UOM,
                        // InvTP. With the All item chosen, the division is sent as an empty
                        // string.
                        query = "Exec [prPostedDailyStockAndSalesDistItem] @DistributorId=?,@AsOnDate=?,@DivisionId=?,@UOMId=?,@InvTP=?";
                        odbcCommand.CommandText = query;
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue.ToString();
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtOpeningDate.Text;
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = "";
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlUOM.SelectedValue.ToString();
                        // InvTP is sent as the list position, which matches the item values set in
                        // Page_Load.
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = ddlInvTP.SelectedIndex;
                        
                        Adapter = new OdbcDataAdapter(odbcCommand);
                        Adapter.SelectCommand.Connection = con;

                    }
                    else
                    {
                        // Same call as above, but with the selected division id.
                        query = "Exec [prPostedDailyStockAndSalesDistItem] @DistributorId=?,@AsOnDate=?,@DivisionId=?,@UOMId=?,@InvTP=?";
                        odbcCommand.CommandText = query;
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue.ToString();
                        odbcCommand.Parameters.Add(new OdbcParameter("? ", OdbcType.VarChar)).Value = txtOpeningDate.Text;
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlDivision.SelectedValue.ToString();
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = ddlUOM.SelectedValue.ToString();
                        odbcCommand.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = ddlInvTP.SelectedIndex;
                        Adapter = new OdbcDataAdapter(odbcCommand);
                        Adapter.SelectCommand.Connection = con;
                    }
                    // A CommandTimeout of 0 lets the procedure run without a time limit.
                    Adapter.SelectCommand.CommandTimeout = 0;
                    Adapter.Fill(ds);
                    // Shows columns 3 to 5 and hides 7 to 11. btnUpdate_Click still reads the item
                    // id from column 8, the per-case figure from column 2 and the expected stock
                    // from column 5, and PreRender reads column 11, so these positions must match
                    // both the procedure's columns and the grid layout.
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
                    // Clears the last save message and re-enables saving for the newly loaded
                    // rows.
                    lblSaveMessage.Text = "";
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
            if (isAccessDenied)
            {
                return;
            }
            // Declared outside the try so the catch can roll it back.
            OdbcTransaction tran = null;
            try
            {

                    TextBox txtCasesText;
                    TextBox txtBottlesText;
                    string strItemId; string strExpStock; string strItemBPC;
                    decimal totalbtls = 0; decimal qty = 0; decimal exp = 0;
                    decimal rate = 0; decimal value = 0;
                    string _query = "";
                    string strCasesQty = "";
                    string strAreaId = "";
                    DataSet dsdate = new DataSet();
                    string oldDo = string.Empty;
                    string DOQUANTITY = string.Empty;
                    // The target table is chosen by InvTP position: index 0 writes to OPENINGSTOCK
                    // and any other index to OPENINGSTOCKTPWISE. The name goes into the SQL text
                    // and is not bound as a parameter.
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        DOQUANTITY = "OPENINGSTOCK";
                    }
                    else
                    {
                        DOQUANTITY = "OPENINGSTOCKTPWISE";
                    }
                    // All inserts run on con under one transaction. The area and price look-ups
                    // use connections of their own, so they are not part of it.
                    con.Open();
                    tran = con.BeginTransaction();

                    // Grid rows come from the last btnOk_Click. ResetDataGrid empties them when
                    // UOM or InvTP changes, so a save then inserts nothing until Ok is pressed
                    // again.
                    foreach (DataGridItem DataGridItem in dgDistItemOpeningStock.Items)
                    {
                        strItemId = DataGridItem.Cells[8].Text;
                        strExpStock = DataGridItem.Cells[5].Text;


                        txtCasesText = (TextBox)DataGridItem.FindControl("txtCases");
                        txtBottlesText = (TextBox)DataGridItem.FindControl("txtBottles");

                        strItemBPC = DataGridItem.Cells[2].Text;

                        if (txtCasesText.Text != "" || txtBottlesText.Text != "")
                        {
                            strCasesQty = txtCasesText.Text;
                            if (strCasesQty.Equals(""))
                            {
                                strCasesQty = "0";
                            }
                            // Counted stock is cases times the per-case figure read from grid
                            // column 2, plus the loose bottles entered.
                            // Example: 3 cases at 12 per case and 4 bottles gives qty = 40. qty is set only when
                            // a box has text, so a blank row keeps the previous row's value.
                            qty = System.Convert.ToDecimal(strCasesQty) * System.Convert.ToDecimal(strItemBPC)
                                + System.Convert.ToDecimal(txtBottlesText.Text == "" ? "0" : txtBottlesText.Text);
                       }
                        // Expected stock is the number between the first '(' and the first ')' in
                        // column 5: for text like 2 (26) the start is just after '(' and the
                        // length runs up to ')', giving 26. This parse runs for every row, even
                        // rows with no input, and text without both brackets makes Substring
                        // throw, which rolls back the whole save.
                        int txtIndex = (strExpStock.IndexOf('(') + 1);
                        int txtLength = (strExpStock.IndexOf(')'));
                        int length = txtLength - txtIndex;

                        exp = System.Convert.ToDecimal(strExpStock.Substring(txtIndex, length));
                        // Only rows whose cases or bottles box holds text are priced and inserted.
                        if (txtCasesText.Text.Trim() != "" || txtBottlesText.Text.Trim() != "")
                        {
                            // The distributor's area id is read through ReturnScaler, which
                            // rebinds the shared command to a new connection. It returns an empty
                            // string if nothing is found or an ODBC error occurs.
                            oldDo = "select areaid from PDistributor where distributorid =?";
                            odbcCommand.CommandText = oldDo;
                            odbcCommand.Parameters.Clear();
                            odbcCommand.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue.ToString();
                            strAreaId = ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], odbcCommand);
                            // Picks one price row for the item that is valid on the opening date.
                            // The row comes either from an area price list for the distributor's
                            // area or an area that fnGetUserAreaParent returns for it, or from a
                            // price list assigned to the distributor itself. An empty ToDate
                            // counts as open until now, and among matches the highest Sequence
                            // wins.
                            _query = "select distinct top 1 * from( select PriceListMaster.id,itemid,rateperunit, groupid,subgroupid,fromdate,todate,PriceListMaster.Sequence" +
                                    " from PriceListMaster,PriceListDetails,AreaPriceList where AreaPriceList.PriceListID=PriceListMaster.ID and" +
                                    " PriceListDetails.PriceListID=PriceListMaster.ID and itemid=? and groupid='AREA' and" +
                                    " SubGroupID in(select AREACODE from fnGetUserAreaParent(?)) and ?" +
                            " between FromDate and case when ToDate = '' then getdate() else ToDate end" +
                            " union" +
                            " select PriceListMaster.id,itemid,rateperunit, groupid,subgroupid,fromdate,todate,PriceListMaster.Sequence" +
                            " from PriceListMaster,PriceListDetails,AreaPriceList where AreaPriceList.PriceListID=PriceListMaster.ID and PriceListDetails.PriceListID=PriceListMaster.ID" +
                            " and itemid=? and groupid='DISTRIBUTOR' and SubGroupID in(?)and ?" +
                            " between FromDate and case when ToDate = '' then getdate() else ToDate end) as A order by A.Sequence desc";

                            odbcCommand.CommandText = _query;
                            odbcCommand.Parameters.Clear();
                            // Six positional parameters in marker order: item, area and date for
                            // the area half, then item, distributor and date for the distributor
                            // half.
                            odbcCommand.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = strItemId;
                            odbcCommand.Parameters.Add(new OdbcParameter("strDistributorAreaID", OdbcType.VarChar)).Value = strAreaId;
                            odbcCommand.Parameters.Add(new OdbcParameter("OpeningDate", OdbcType.VarChar)).Value = txtOpeningDate.Text;
                            odbcCommand.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = strItemId;
                            odbcCommand.Parameters.Add(new OdbcParameter("ddlDistributor", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue.ToString();
                            odbcCommand.Parameters.Add(new OdbcParameter("OpeningDate", OdbcType.VarChar)).Value = txtOpeningDate.Text;
                            // An empty table name makes FillCombo fill the default table, read
                            // below as Tables[0]. If FillCombo hit an ODBC error it returns a
                            // DataSet with no tables, so Tables[0] throws and the save rolls back.
                            dsdate = FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", odbcCommand);


                            // The stored stock is the difference between counted and expected
                            // stock: 40 counted against 26 expected stores 14, and a count below
                            // expected stores a negative number.
                            totalbtls = (qty - exp);

                            if (dsdate != null && dsdate.Tables[0].Rows.Count > 0)
                            {
                                // Value is the difference times the unit rate: 14 at a rate of 2.5
                                // gives 35. The price list id, rate and value all come from the
                                // chosen price row.
                                rate = System.Convert.ToDecimal(dsdate.Tables[0].Rows[0]["rateperunit"]);
                                value = totalbtls * rate;
                                // EntryDate is today's date as text: style 120 gives
                                // year-month-day followed by the time, and varchar(10) keeps only
                                // the date part.
                                _query = "INSERT INTO " + DOQUANTITY + "(DistributorId,ItemId,Date,Stock,EntryDate,PriceListId,Rate,Value) values(?,?,?,?,convert(varchar(10), getdate(), 120),?,?,?)";

                                odbcCommand = new OdbcCommand(_query, con);
                                odbcCommand.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue.ToString();
                                odbcCommand.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = strItemId;
                                odbcCommand.Parameters.Add(new OdbcParameter("Date", OdbcType.SmallDateTime)).Value = txtOpeningDate.Text;
                                odbcCommand.Parameters.Add(new OdbcParameter("Stock", OdbcType.Numeric)).Value = totalbtls.ToString();
                                odbcCommand.Parameters.Add(new OdbcParameter("PriceListId", OdbcType.SmallInt)).Value = System.Convert.ToInt32(dsdate.Tables[0].Rows[0]["id"]);
                                odbcCommand.Parameters.Add(new OdbcParameter("Rate", OdbcType.Numeric)).Value = rate;
                                odbcCommand.Parameters.Add(new OdbcParameter("Value", OdbcType.Numeric)).Value = value;
                            }
                            else
                            {

                                // With no matching price, the row is still inserted, with a price
                                // list id, rate and value of 0.
                                _query = "INSERT INTO " + DOQUANTITY + "(DistributorId,ItemId,Date,Stock,EntryDate,PriceListId,Rate,Value) values(?,?,?,?,convert(varchar(10), getdate(), 120),?,?,?)";
                                odbcCommand = new OdbcCommand(_query, con);
                                
                                odbcCommand.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue.ToString();
                                odbcCommand.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = strItemId;
                                odbcCommand.Parameters.Add(new OdbcParameter("Date", OdbcType.SmallDateTime)).Value = txtOpeningDate.Text;
                                odbcCommand.Parameters.Add(new OdbcParameter("Stock", OdbcType.Numeric)).Value = totalbtls.ToString();
                                odbcCommand.Parameters.Add(new OdbcParameter("PriceListId", OdbcType.SmallInt)).Value = "0";
                                odbcCommand.Parameters.Add(new OdbcParameter("Rate", OdbcType.Numeric)).Value = "0";
                                odbcCommand.Parameters.Add(new OdbcParameter("Value", OdbcType.Numeric)).Value = "0";
                            }


                            // All rows are inserted in one transaction. If a later row fails,
                            // the catch rolls back the rows already inserted. The command is
                            // reused for the next row's look-ups, on connections of their own.
                            odbcCommand.Transaction = tran;
                            odbcCommand.ExecuteNonQuery();
                            odbcCommand.Transaction = null;
                            // The success message and disabled button are set as soon as one row
                            // inserts, before the commit; the catch replaces both if a later step
                            // fails.
                            lblSaveMessage.Text = "Updated Successfully";
                            btnUpdate.Enabled = false;
                        }

                    }
                    // If no row had input, nothing is inserted, the empty transaction commits and
                    // the message is left unchanged.
                    tran.Commit();

                }
            catch (Exception ex)
            {
                // Here exp is the Export field, because the decimal local of that name belongs to
                // the try block.
                exp.WriteToLog("OpeningStockEntry.aspx.cs :Page_Load ", ex.ToString());
                if (tran != null)
                {
                    // Rolls back every row inserted in this click; the look-ups on other
                    // connections are not affected.
                    tran.Rollback();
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

        /// <summary>
        /// Runs before rendering. With UOM value 2, the bottles box is disabled in rows whose
        /// column 11 is 0; with value 1, the cases box is disabled instead. Any other UOM value,
        /// including the ReportingUOM item 0, leaves both boxes enabled.
        /// </summary>
        protected void dgDistItemOpeningStock_PreRender(object sender, EventArgs e)
        {
            TextBox txtCasesText;
            TextBox txtBottlesText;
            if (ddlUOM.SelectedValue.Equals("2"))
            {
                foreach (DataGridItem DataGridItem in dgDistItemOpeningStock.Items)
                {
                    txtBottlesText = (TextBox)DataGridItem.FindControl("txtBottles");

                    if (DataGridItem.Cells[11].Text.Equals("0"))
                    {

                        txtBottlesText.Enabled = false;
                    }

                }
            }
            else if (ddlUOM.SelectedValue.Equals("1"))
            {
                foreach (DataGridItem DataGridItem in dgDistItemOpeningStock.Items)
                {
                    txtCasesText = (TextBox)DataGridItem.FindControl("txtCases");

                    if (DataGridItem.Cells[11].Text.Equals("0"))
                    {
                        txtCasesText.Enabled = false;
                    }

                }
            }
        }
        /// <summary>
        /// Binding null empties the grid, so btnUpdate_Click has no rows to save until btnOk_Click
        /// reloads them for the new selection.
        /// </summary>
        private void ResetDataGrid()
        {
            dgDistItemOpeningStock.DataSource = null;
            dgDistItemOpeningStock.DataBind();
        }

        /// <summary>
        /// A new UOM makes the rows on show out of date, so they are cleared.
        /// </summary>
        protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            ResetDataGrid();
        }
       
        /// <summary>
        /// Runs the command on a new connection built from the given string and returns the first
        /// column of the first row as text. Null, DBNull and ODBC errors (which are logged) all
        /// give an empty string. Other exceptions pass to the caller after the finally closes the
        /// connection, and the command keeps its new Connection after return.
        /// </summary>
        public string ReturnScaler(string connectionString, OdbcCommand cmd)
        {
            string sReturn = "";
            OdbcConnection connection = new OdbcConnection(connectionString);
            try
            {
                // These session entries record in session the last step this call reached.
                HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ReturnScaler Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                connection.Open();
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                object o = cmd.ExecuteScalar();
                if (o != null)
                {
                    if (o != DBNull.Value)
                    {
                        sReturn = o.ToString();
                    }
                }
            }
            catch (OdbcException objErr)
            {
                exp.WriteToLog("ItemLinkCSV Class, ReturnScaler Function", objErr.ToString());
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            return sReturn;
        }
        /// <summary>
        /// Fills a DataSet from the command on a connection of its own, with no command timeout. A
        /// blank table name fills the adapter's default table; otherwise the named table is filled.
        /// On an ODBC error the error is logged and the DataSet is returned as it stood, which may
        /// have no tables, while other exceptions reach the caller.
        /// </summary>
        public DataSet FillCombo(string connectionString, string tableName, OdbcCommand cmd)
        {
            DataSet dsReturn = new DataSet();
            OdbcDataAdapter myCommand;
            OdbcConnection connection = new OdbcConnection(connectionString);
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                connection.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                myCommand = new OdbcDataAdapter(cmd);
                myCommand.SelectCommand.Connection = connection;
                myCommand.SelectCommand.CommandTimeout = 0;
                if (tableName == "")
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                    myCommand.Fill(dsReturn);
                }
                else
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                    myCommand.Fill(dsReturn, tableName);
                }
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
                // Closed here on success; the finally closes it on the error path.
                connection.Close();
            }
            catch (OdbcException objErr)
            {
                exp.WriteToLog("Opening Stock Entry, FillCombo Function", objErr.ToString());
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            return dsReturn;
        }
        /// <summary>
        /// InvTP also picks the target table in btnUpdate_Click and is sent to the procedure, so
        /// rows loaded under the old choice are cleared.
        /// </summary>
        protected void ddlInvTP_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            ResetDataGrid();

        }
    }
}
