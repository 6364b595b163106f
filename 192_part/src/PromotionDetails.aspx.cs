/*
 * Edits one promotion, meaning a date range plus a list of detail rows, for the distributor and
 * code found through the itemlink row named by the query string ID. On the first load the page
 * reads the existing PromotionMaster row and its details into an in-memory DataTable, or sets up
 * an empty one with the current month's dates when there is none. Later postbacks add, edit and
 * delete detail rows only in that table, which lives in Session along with the insert/update mode
 * and the promotion ID; the code and distributor id are kept in ViewState. btnSave then writes the
 * master row and all details in one ODBC transaction and closes the popup window.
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
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class PromotionDetails : System.Web.UI.Page
{
    /// <summary>
    /// Page fields are recreated on every request, so values that must survive postbacks are kept
    /// in Session or ViewState and read back into these fields by each handler.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    String code = string.Empty;
    String LinkID = string.Empty;
    string distributorId = string.Empty;
    String distributor = string.Empty;
    string ItemRCMName = string.Empty;
    string query = string.Empty;
    bool insertFlag = true;
    DataSet dsPromotionMaster = new DataSet();
    DataTable dtPromotionDetails = new DataTable();
    /// <summary>
    /// ID of the promotion being saved; AddDetailParameters binds it as every detail row's
    /// PromotionId, so btnSave_Click sets it before any detail insert.
    /// </summary>
    int MaxId;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, not just the first; the ID key must be present, because ToString
        // on a missing value throws.
        LinkID = Request.QueryString["ID"].ToString();
        distributor = Request.QueryString["Distributor"];

        // Session must already hold ItemClassificationCriteria before this page is opened.
        aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();
        try
        {

            if (!this.Page.IsPostBack)
            {
                ItemRCMName = genObj.getLabelName("ITEM");
                // Drops the last two characters of the configured label, so a 7-character label
                // keeps its first 5; the label needs at least two characters or Substring throws.
                lblICode.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Code:";
                lblDetailsItem.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";

                // The auto-increment ID is a local row key only; grid Delete and Update find rows
                // by it, and it is never written to the database.
                DataColumn column = new DataColumn("ID", typeof(System.Int32));
                column.AutoIncrement = true;
                column.AutoIncrementSeed = 1; //the column will start counting at 1
                column.AutoIncrementStep = 1;
                dtPromotionDetails.Columns.Add(column);
                dtPromotionDetails.Columns.Add("PromotionId", typeof(System.Int32));
                dtPromotionDetails.Columns.Add("TargetID");
                dtPromotionDetails.Columns.Add("ItemName");
                dtPromotionDetails.Columns.Add("Ratio", typeof(System.Int32));
                dtPromotionDetails.Columns.Add("ReverseFromSale", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("AddtoSales", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("ReverseFromPurchase", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("AddtoPurchase", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("ReverseFromAdjustment", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("AddtoAdjustment", typeof(System.Boolean));

                query = "select DistributorId,Code from itemlink where ID='" + LinkID.Replace("'", "''") + "'";

                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                // Without a matching itemlink row no mode or table is put in Session, and only the
                // error message is shown.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    distributorId = ds.Tables[0].Rows[0][0].ToString();
                    code = ds.Tables[0].Rows[0][1].ToString();

                    lblDistributorValue.Text = HttpUtility.HtmlEncode(distributor);
                    lblICodeValue.Text = HttpUtility.HtmlEncode(code);

                    // Later postbacks read the code and distributor id back from here, because the
                    // fields above are reset on each request.
                    ViewState["Code"] = code;
                    ViewState["DistributorId"] = distributorId;

                    query = "select * from PromotionMaster where distributorid='" + distributorId.Replace("'", "''") + "' and DistProductCode ='" + code.Replace("'", "''") + "'";
                    dsPromotionMaster = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);

                    // An existing master row switches the page to update mode, and its ID is kept
                    // as MaxId for the update and the detail re-insert.
                    if (dsPromotionMaster != null && dsPromotionMaster.Tables[0].Rows.Count > 0)
                    {
                        Session["insertFlag"] = false;
                        Session["MaxId"] = dsPromotionMaster.Tables[0].Rows[0]["ID"].ToString();
                        txtFromDt.Text = Convert.ToDateTime(dsPromotionMaster.Tables[0].Rows[0]["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                        txtToDt.Text = Convert.ToDateTime(dsPromotionMaster.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy");

                        txtPromotionID.Text = dsPromotionMaster.Tables[0].Rows[0]["Id"].ToString();
                        query = "select PromotionId,TargetID,Item as ItemName,Ratio,ReverseFromSale,AddtoSales,ReverseFromPurchase,AddtoPurchase,ReverseFromAdjustment,AddtoAdjustment " +
                            "from promotiondetails,pitem where promotiondetails.TargetID = pitem.ItemId and PromotionId ='" + txtPromotionID.Text.Replace("'", "''") + "'"; 
                        DataSet dspromotionDetails = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                        if (dspromotionDetails  != null && dspromotionDetails.Tables[0].Rows.Count > 0)
                        {
                            // The query returns no ID column, so the merged rows are numbered 1,
                            // 2, 3... by the auto-increment column, and the Ignore option drops
                            // any source columns the table lacks.
                            dtPromotionDetails.Merge(dspromotionDetails.Tables[0], true, MissingSchemaAction.Ignore);
                        }

                        Session["dtPromotionDetails"] = dtPromotionDetails;
                        BindGrid();
                    }
                    else
                    {
                        Session["insertFlag"] = true;
                        Session["dtPromotionDetails"] = dtPromotionDetails;
                        txtPromotionID.Text = "";
                        // Stuff to return the month
                        DateTime dt = DateTime.Today;
                        // For day 17 of a month, AddDays(1 - 17) steps back 16 days to day 1; one
                        // month later minus one second is the last second of that month's final
                        // day, and only the date part is shown.
                        DateTime startDate = dt.AddDays(1 - dt.Day);
                        DateTime endDate = startDate.AddMonths(1).AddSeconds(-1);
                        txtFromDt.Text = startDate.ToString("dd-MMM-yyyy"); 
                        txtToDt.Text = endDate.ToString("dd-MMM-yyyy");
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Data not found while loading page.";
                }
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught here; any other exception propagates out of Page_Load.
            exp.WriteToLog("PromotionMaster.aspx.cs:In Page_Load() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }
    protected void dgPromotionDetails_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        dgPromotionDetails.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }

    /// <summary>
    /// Always binds the Session copy, so the grid shows the latest edits. Save stays disabled while
    /// the table has no rows, so in the UI a promotion can't be saved without details.
    /// </summary>
    private void BindGrid()
    {
        dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
        dgPromotionDetails.DataSource = dtPromotionDetails;
        dgPromotionDetails.DataBind();

        btnSave.Enabled = true;
        if (dtPromotionDetails == null || dtPromotionDetails.Rows.Count == 0)
        {
            btnSave.Enabled = false;
        }
    }
    protected void dgPromotionDetails_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Delete")
        {
            dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
            // Cells[1] holds the local auto-increment ID; Select converts the quoted text to the
            // Int32 column for comparison.
            DataRow[] dr = dtPromotionDetails.Select("ID='" + e.Item.Cells[1].Text + "'");
            dtPromotionDetails.Rows.Remove(dr[0]);
            // AcceptChanges makes the removal final in the table, and the table is then stored
            // back in Session.
            dtPromotionDetails.AcceptChanges();
            Session["dtPromotionDetails"] = dtPromotionDetails;
            BindGrid();
        }
        else if (e.CommandName == "Update")
        {
            // The button caption is the mode switch read by btSaveDetails_Click, and ClearData
            // sets it back to "Add".
            btSaveDetails.Text = "Update";
            // These cell indexes follow the grid's column layout, and a change in that layout must
            // be matched here.
            txtPromotionDetailsID.Text = e.Item.Cells[1].Text.ToString();
            hdfItemid.Value = e.Item.Cells[3].Text.ToString();
            txtItemCode.Text = e.Item.Cells[4].Text.ToString();
            txtRatio.Text = e.Item.Cells[5].Text.ToString();
            // bool.Parse accepts only "True" or "False" text, which is how the bound Boolean
            // columns are rendered.
            chkReverseFromSales.Checked = (Boolean)bool.Parse(e.Item.Cells[6].Text.ToString());
            chkAddToSale.Checked = (Boolean)bool.Parse(e.Item.Cells[7].Text.ToString());
            chkReverseFromPur.Checked = (Boolean)bool.Parse(e.Item.Cells[8].Text.ToString());
            chkAddToPur.Checked = (Boolean)bool.Parse(e.Item.Cells[9].Text.ToString());
            chkReverseFromAdj.Checked = (Boolean)bool.Parse(e.Item.Cells[10].Text.ToString());
            chkAddToAdj.Checked = (Boolean)bool.Parse(e.Item.Cells[11].Text.ToString());
        }
    }
    protected void btSaveDetails_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        try
        {
            if (hdfItemid.Value == string.Empty || txtRatio.Text == string.Empty)
            {
                lblErrorMsg.Text = "Please "+TextBoxWatermarkExtender1.WatermarkText + " and Ratio."; 
            }
            else if (Convert.ToInt32(txtRatio.Text) < 1)
            {
                lblErrorMsg.Text = "Ratio Must be greater than zero"; ;
            }
            else
            {
                dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
                if (btSaveDetails.Text == "Add")
                {
                    DataRow dr = dtPromotionDetails.NewRow();
                    // 0 is a placeholder; the real promotion ID comes from MaxId in
                    // AddDetailParameters when the promotion is saved.
                    dr["PromotionId"] = 0;
                    dr["TargetID"] = hdfItemid.Value;
                    dr["ItemName"] = txtItemCode.Text;
                    dr["Ratio"] = Convert.ToInt32(txtRatio.Text);
                    dr["ReverseFromSale"] = chkReverseFromSales.Checked;
                    dr["AddtoSales"] = chkAddToSale.Checked;
                    dr["ReverseFromPurchase"] = chkReverseFromPur.Checked;
                    dr["AddtoPurchase"] = chkAddToPur.Checked;
                    dr["ReverseFromAdjustment"] = chkReverseFromAdj.Checked;
                    dr["AddtoAdjustment"] = chkAddToAdj.Checked;
                    
                    dtPromotionDetails.Rows.Add(dr);
                }
                else if (btSaveDetails.Text == "Update")
                {

                    // txtPromotionDetailsID was filled from the grid's ID cell by the Update
                    // command, so this finds the row being edited.
                    DataRow[] DataRows = dtPromotionDetails.Select("ID='" + txtPromotionDetailsID.Text + "'");
                    DataRows[0]["PromotionId"] = 0;
                    DataRows[0]["TargetID"] = hdfItemid.Value;
                    DataRows[0]["ItemName"] = txtItemCode.Text;
                    // The text is converted to the Int32 Ratio column on assignment; the check
                    // above already required a number of at least 1.
                    DataRows[0]["Ratio"] = txtRatio.Text;
                    DataRows[0]["ReverseFromSale"] = chkReverseFromSales.Checked;
                    DataRows[0]["AddtoSales"] = chkAddToSale.Checked;
                    DataRows[0]["ReverseFromPurchase"] = chkReverseFromPur.Checked;
                    DataRows[0]["AddtoPurchase"] = chkAddToPur.Checked;
                    DataRows[0]["ReverseFromAdjustment"] = chkReverseFromAdj.Checked;
                    DataRows[0]["AddtoAdjustment"] = chkAddToAdj.Checked;
                    dtPromotionDetails.AcceptChanges();
                }
                Session["dtPromotionDetails"] = dtPromotionDetails;
                BindGrid();
                // Runs after the rebind, so the form goes back to Add mode once the row is stored.
                ClearData();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PromotionDetails.aspx.cs:In btSaveDetails_Click() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Adding/Updating Promotional details.";
        }

    }
    /// <summary>
    /// Resets the detail entry form to Add mode and clears any error message.
    /// </summary>
    private void ClearData()
    {
        btSaveDetails.Text = "Add";
        txtPromotionDetailsID.Text = string.Empty;
        hdfItemid.Value = string.Empty;
        txtItemCode.Text = string.Empty;
        txtRatio.Text = string.Empty;
        chkReverseFromSales.Checked = false;
        chkAddToSale.Checked = false;
        chkReverseFromPur.Checked = false;
        chkAddToPur.Checked = false;
        chkReverseFromAdj.Checked = false; ;
        chkAddToAdj.Checked = false;
        lblErrorMsg.Text = string.Empty;
    }
    protected void btnCancelDetails_Click(object sender, EventArgs e)
    {
       ClearData();
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // Mode, code and distributor id come from Session and ViewState, because the page fields
        // were reset on this postback.
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        code = (string)ViewState["Code"];
        distributorId = (string)ViewState["DistributorId"];
        distributor = Request.QueryString["Distributor"];
        lblErrorMsg.Text = string.Empty;
        OdbcTransaction objOdbcTransaction = null;
        OdbcConnection DBConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand DBCmd = new OdbcCommand();
        if (txtFromDt.Text.Trim() == string.Empty || txtToDt.Text.Trim() == string.Empty)
        {
            lblErrorMsg.Text = "Please select From Date and To Date.";
            return;
        }
        else if (Convert.ToDateTime(txtFromDt.Text.Trim()) > Convert.ToDateTime(txtToDt.Text.Trim()))
        {
            lblErrorMsg.Text = "To Date must be greater than or equal to From date.";
            return;
        }
        if (insertFlag == true)
        {
            try
            {
                dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
                query = "select MAX(ID) from PromotionMaster";
                // The value GenClass.GetIntID derives from the MAX(ID) query becomes the new
                // master's ID and the PromotionId of every detail row.
                MaxId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);

                DBConn.Open();
                DBCmd.Connection = DBConn;
                objOdbcTransaction = DBConn.BeginTransaction();

                // ODBC binds the ? markers by position, so the parameters must be added in the
                // table's column order; the names passed here are not matched.
                query = "Insert into PromotionMaster values(?,?,?,?,?)";
                DBCmd.Transaction = objOdbcTransaction;
                DBCmd.CommandText = query;
                DBCmd.Parameters.Clear();
                DBCmd.Parameters.AddWithValue("@ID", MaxId);
                DBCmd.Parameters.AddWithValue("@DistributorId", distributorId);
                DBCmd.Parameters.AddWithValue("@DistProductCode", code);
                DBCmd.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
                DBCmd.Parameters.AddWithValue("@ToDate", txtToDt.Text);
                DBCmd.CommandTimeout = 0;
                DBCmd.ExecuteNonQuery();

                // Every detail insert shares the master's transaction, so one failure rolls back
                // the master row and any details already inserted.
                for (int i = 0; i < dtPromotionDetails.Rows.Count; i++)
                {
                    query = "Insert into promotiondetails values(?,?,?,?,?,?,?,?,?)";
                    
                    DBCmd.Transaction = objOdbcTransaction;
                    DBCmd.CommandText = query;
                    AddDetailParameters(DBCmd, dtPromotionDetails.Rows[i]);
                    DBCmd.CommandTimeout = 0;
                    DBCmd.ExecuteNonQuery();
                }
                objOdbcTransaction.Commit();
                DBConn.Close();
            }
            catch (OdbcException ex)
            {
                if (objOdbcTransaction != null)
                {
                    objOdbcTransaction.Rollback();
                }
                exp.WriteToLog("PromotionDetails.aspx.cs:In btnSave_Click() Function:Insert ", ex.ToString());
                lblErrorMsg.Text = "Error While Inserting Data.";
            }
            finally
            {
                // An empty message means the transaction committed; the opener's search button is
                // then clicked to refresh its list, and this popup closes.
                if (lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }
        else
        {
            try
            {
                dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
                // In update mode the ID stored from the loaded master row is reused rather than
                // read from the database.
                MaxId = Convert.ToInt32(Session["MaxId"]);

                DBConn.Open();
                DBCmd.Connection = DBConn;
                objOdbcTransaction = DBConn.BeginTransaction();

                query = "update PromotionMaster set FromDate =?,ToDate =? where ID = ?";
                DBCmd.Transaction = objOdbcTransaction;
                DBCmd.CommandText = query;
                DBCmd.Parameters.Clear();
                DBCmd.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
                DBCmd.Parameters.AddWithValue("@ToDate", txtToDt.Text);
                DBCmd.Parameters.AddWithValue("@ID", MaxId);
                DBCmd.CommandTimeout = 0;
                DBCmd.ExecuteNonQuery();

                // All existing details are deleted and the Session table is inserted again, so
                // rows removed in the grid disappear and edited rows replace the old ones.
                query = "delete promotiondetails where PromotionId = " + MaxId;
                DBCmd.Transaction = objOdbcTransaction;
                DBCmd.CommandText = query;
                DBCmd.Parameters.Clear();
                DBCmd.CommandTimeout = 0;
                DBCmd.ExecuteNonQuery();

                for (int i = 0; i < dtPromotionDetails.Rows.Count; i++)
                {
                    query = "Insert into promotiondetails values(?,?,?,?,?,?,?,?,?)";

                    DBCmd.Transaction = objOdbcTransaction;
                    DBCmd.CommandText = query;
                    AddDetailParameters(DBCmd, dtPromotionDetails.Rows[i]);
                    DBCmd.CommandTimeout = 0;
                    DBCmd.ExecuteNonQuery();
                }
                objOdbcTransaction.Commit();
                DBConn.Close();
            }
            catch (OdbcException ex)
            {
                if (objOdbcTransaction != null)
                {
                    // Rolling back restores the deleted details and the old dates together.
                    objOdbcTransaction.Rollback();
                }
                exp.WriteToLog("PromotionDetails.aspx.cs:In btnSave_Click() Function:Update ", ex.ToString());
                lblErrorMsg.Text = "Error While Updating Data.";
            }
            finally
            {
                if (lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }
    }
    /// <summary>
    /// Clears the parameters first so each loop pass binds exactly nine fresh values. The row's own
    /// PromotionId, ID and ItemName are not sent, and the Boolean and Ratio values go as their
    /// string text.
    /// </summary>
    private void AddDetailParameters(OdbcCommand DBCmd, DataRow row)
    {
        DBCmd.Parameters.Clear();
        DBCmd.Parameters.AddWithValue("@PromotionId", MaxId);
        DBCmd.Parameters.AddWithValue("@TargetID", row["TargetID"].ToString());
        DBCmd.Parameters.AddWithValue("@Ratio", row["Ratio"].ToString());
        DBCmd.Parameters.AddWithValue("@ReverseFromSale", row["ReverseFromSale"].ToString());
        DBCmd.Parameters.AddWithValue("@AddtoSales", row["AddtoSales"].ToString());
        DBCmd.Parameters.AddWithValue("@ReverseFromPurchase", row["ReverseFromPurchase"].ToString());
        DBCmd.Parameters.AddWithValue("@AddtoPurchase", row["AddtoPurchase"].ToString());
        DBCmd.Parameters.AddWithValue("@ReverseFromAdjustment", row["ReverseFromAdjustment"].ToString());
        DBCmd.Parameters.AddWithValue("@AddtoAdjustment", row["AddtoAdjustment"].ToString());
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Close();
    }
    /// <summary>
    /// Writes a script that closes the browser window without saving anything.
    /// </summary>
    private void Close()
    {
        string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);
    }
}
