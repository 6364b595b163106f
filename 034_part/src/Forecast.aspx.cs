/*
 * Shows and saves forecast quantities for one plan type, distributor, month and year, working per
 * brand when the forecast type setting is "0" and per item otherwise. The first request fills the
 * year, month and distributor lists and keeps the forecast type in session for both button
 * handlers. Display builds one query that left-joins the brand or item list with the stored
 * forecast rows, binds the grid and records the selection in view state. Update goes ahead only
 * while that recorded selection still matches the dropdowns. It then replaces the period's rows
 * inside one transaction.
 */
using AjaxControlToolkit;
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class Forecast : System.Web.UI.Page
{
    /// <summary>
    /// Writes the handlers' exceptions to the log instead of showing them.
    /// </summary>
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    /// <summary>
    /// Runs the lookups: ReturnScaler returns one value, and FillCombo returns a DataSet that is
    /// bound to lists and the grid.
    /// </summary>
    GenClass objGen = new GenClass();

    string strConn;
    /// <summary>
    /// A new page object is created for each request, so these fields start empty on every
    /// postback, and each handler sets them again.
    /// </summary>
    string strSqlQuery, ForecastTypeId;
    // The plan type, distributor, month and year now chosen; Display keeps them, and Update saves only for the same.
    string SelectionKey { get { return ddlPlantypeList.SelectedValue + "|" + ddlDistributor.SelectedValue + "|" + ddlMonth.SelectedValue + "|" + ddlYear.SelectedValue; } }
    String strSql, itemid, brandid;
    string FirstMonth;
    String strError, GetAllItemInForecast;
    
    /// <summary>
    /// Created in Page_Load on every request, postbacks included, because the click handlers run
    /// after Page_Load and open this connection.
    /// </summary>
    OdbcConnection con;
    OdbcCommand cmdUpdate;

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn);
       
        // The label keeps its text in view state, so it is cleared here to stop an old message
        // from showing on the next postback.
        lblErrorMsg.Text = "";
        // The lists are filled only on the first request. On postbacks they keep their items and
        // selections through view state.
        if (!IsPostBack)
        {
            try
            {
                // Stays hidden until Display binds a grid that can be saved.
                btnUpdate.Visible = false;

                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");

                //fetching First month
                FirstMonth = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='FIRSTMONTH'");
              
                //Year
                strSqlQuery = "select distinct Year from pdate order by Year";
                ddlYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                ddlYear.DataTextField = "Year";
                ddlYear.DataValueField = "Year";
                ddlYear.DataBind();
                // The SelectedValue setter throws when the value is not in the bound list. The
                // catch then logs it, and the month and distributor lists below stay unfilled.
                ddlYear.SelectedValue = DateTime.Now.Year.ToString();

                //Month
                strSqlQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                // The current month is matched as text, for example "3", so the values bound from
                // pdate must have the same form.
                ddlMonth.SelectedValue = DateTime.Now.Month.ToString();


                strSqlQuery = "SELECT NAME FROM SETTINGS WHERE ID='FORECASTTYPE'";
                ForecastTypeId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                // Kept in session so that both button handlers see the same type without querying
                // the settings again.
                Session["ForecastTypeId"] = ForecastTypeId;

                // Lists only distributors whose area has one of the login user's mapped areas
                // inside its AreaParentId text. Inactive ones get " (CLOSED)" after the trimmed
                // name.
                strSqlQuery = "select DistributorId, CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end AS Distributor from Pdistributor where AREAID in" +
                              "(SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataBind();
                // A placeholder at index 0. Display treats index 0 as "nothing chosen". The prompt
                // is the label text without its last two characters.
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

            }
            catch (Exception ex)
            {
                // A failure stops the filling at that point, and the user sees no message.
                exp.WriteToLog("Forecast: Page_Load", ex.ToString());
            }
        }
    }

    protected void BtnDisplay_Click(object sender, EventArgs e)
    {
        ForecastTypeId = (string)Session["ForecastTypeId"];
        try
        {
            strSqlQuery = "SELECT NAME FROM SETTINGS WHERE ID='GETALLITEMINFORECAST'";
            GetAllItemInForecast = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
            
            // Index 0 of each list counts as no selection. With both unset the message reads
            // "Please Select Plan Type and " followed by the trimmed distributor label.
            if ((ddlPlantypeList.SelectedIndex == 0) ||  (ddlDistributor.SelectedIndex == 0) )
            {
                strError = "";
                if (ddlPlantypeList.SelectedIndex == 0)
                {
                    strError = "Plan Type ";
                }
                if (ddlDistributor.SelectedIndex == 0)
                {
                    if (strError == "")
                    {
                        strError = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                    }
                    else
                    {
                        strError = strError + " and " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                    }
                }
                lblErrorMsg.Text="Please Select " + strError;
                // Clears the grid and hides Update so that rows from an earlier display cannot be
                // saved under an incomplete selection.
                dgForecastList.DataSource=null;
                dgForecastList.DataBind();
                btnUpdate.Visible = false;
                return ;
            }
            else
            {
                btnUpdate.Visible = true;

                //load item or brand
                strSqlQuery = "select PItem.Id,PItem.Name,forecast.qty";
                if (ForecastTypeId == "0")
                {
                    strSqlQuery = strSqlQuery + ",BRANDSEQUENCE";
                    strSqlQuery = strSqlQuery + " from (select distinct PItem.BrandId as Id,PItem.Brand as Name,BRANDSEQUENCE";
                }
                else
                {
                    strSqlQuery = strSqlQuery + " from (select distinct PItem.ItemId as Id,Item as Name ";
                }

                // Only in item mode, with plan type "2" and the setting at "0", are the items
                // limited to those that ITEMLINK ties to the chosen distributor.
                if (GetAllItemInForecast == "0" && ddlPlantypeList.SelectedValue == "2" && ForecastTypeId == "1")
                {
                    strSqlQuery = strSqlQuery + " from pitem,ITEMLINK where pitem.itemid = ITEMLINK.TargetId and itemlink.distributorid='" + ddlDistributor.SelectedValue.Replace("'", "''") +"' and TargetId not in(select UnkItemId from PDistributor) ";
                }
                else
                {
                    // Leaves out every item that some distributor uses as its UnkItemId.
                    strSqlQuery = strSqlQuery + " from PItem where ItemId not in(select UnkItemId from PDistributor) ";
                }
                                
                // The session value is added as a raw extra condition, with double quotes turned
                // into single quotes. If the session entry is missing, ToString throws and the
                // catch logs it.
                if (Session["ItemClassificationCriteria"].ToString() != "") strSqlQuery = strSqlQuery + " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"","'") + " ";

                strSqlQuery = strSqlQuery + ") as PItem";
                strSqlQuery = strSqlQuery + " left join forecast ";
                if (ForecastTypeId == "0")
                {
                    strSqlQuery = strSqlQuery + " on pitem.Id = Forecast.BrandId ";
                }
                else
                {
                    strSqlQuery = strSqlQuery + " on pitem.Id = Forecast.itemid ";
                }

                // These filters sit in the ON clause, not in a WHERE clause, so every listed brand
                // or item still gives a grid row. Where no forecast is stored, qty is null.
                strSqlQuery = strSqlQuery + " and plantype='" + ddlPlantypeList.SelectedValue.Replace("'", "''") + "' and forecast.targetid = '" + ddlDistributor.SelectedValue.Replace("'", "''") + "'";
                // Convert.ToInt32 puts month and year into the text as numbers. A non-numeric
                // value throws before the query runs.
                strSqlQuery = strSqlQuery + " and month = " + Convert.ToInt32(ddlMonth.SelectedValue) + " and year = " + Convert.ToInt32(ddlYear.SelectedValue) + " ";
          
                if (ForecastTypeId == "0")
                {
                    strSqlQuery = strSqlQuery + " order by BRANDSEQUENCE";
                }
                else
                {
                    strSqlQuery = strSqlQuery + " order by Name";
                }

                DataSet objDs = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                dgForecastList.DataSource = objDs.Tables[0];
                dgForecastList.DataBind();
                // Records the selection this grid belongs to. Update compares against it.
                ViewState["ForecastKey"] = SelectionKey;
            }
        }       
        catch (Exception ex)
        {            
            // The error is only logged. Update is already visible and ForecastKey keeps the value
            // from the last successful display.
            exp.WriteToLog("Forcast: BtnDisplay_Click()", ex.ToString());
        }        
    }

    /// <summary>
    /// Saves the grid for the selected plan type, distributor, month and year by deleting every
    /// stored forecast row for that period and then inserting one row per grid line with a quantity
    /// above zero. The delete and inserts share one transaction, so an exception after the delete
    /// rolls the period's rows back; it is logged and the user is told the forecast was not saved.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        // This can be null if the session has expired, so the setting is read again just below.
        ForecastTypeId = (string)Session["ForecastTypeId"];
        OdbcTransaction trans = null;
        try
        {            
            if (ForecastTypeId == null)
                ForecastTypeId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID='FORECASTTYPE'");
            // Stops a save when the dropdowns were changed after Display, because the grid rows
            // would otherwise be written under the wrong period or distributor. The return still
            // runs the finally block.
            if (Convert.ToString(ViewState["ForecastKey"]) != SelectionKey)
            {
                lblErrorMsg.Text = "Selection has changed. Please click Display again before updating.";
                return;
            }
            con.Open();
            // The delete and every insert use this transaction, so a failure at any row undoes
            // them all.
            trans = con.BeginTransaction();
            TextBox TxtQty;
            Label lblID;
            // In brand mode lblID holds brand ids. In item mode it holds item ids.
            if (ForecastTypeId == "0")
            {
                //first delete existing records
                strSqlQuery = "delete from forecast where plantype=? and targetid = ?";
                strSqlQuery = strSqlQuery + " and month = ? and year = ? ";
                // ODBC binds parameters by position to the ? markers. The names are ignored, so
                // the order of the AddWithValue calls must follow the markers.
                OdbcCommand objCommand = new OdbcCommand(strSqlQuery, con, trans);
                objCommand.Parameters.AddWithValue("@plantype", ddlPlantypeList.SelectedValue.ToString());
                objCommand.Parameters.AddWithValue("@targetid", ddlDistributor.SelectedValue.ToString());
                objCommand.Parameters.AddWithValue("@month", ddlMonth.SelectedValue);
                objCommand.Parameters.AddWithValue("@year", ddlYear.SelectedValue);
                objCommand.ExecuteNonQuery();

                // Ietrate through all rows in grid
                foreach (DataGridItem i in dgForecastList.Items)
                {
                    lblID = (Label)i.FindControl("lblID");
                    TxtQty = (TextBox)i.FindControl("txtQTY");
                    // Blank or zero quantities are left out, so clearing a cell removes that
                    // entry, because the delete above already ran. Text that is not a number makes
                    // Convert.ToDecimal throw, which rolls the delete and the earlier rows back.
                    if (lblID.Text != "" && TxtQty.Text != "" && Convert.ToDecimal(TxtQty.Text) > 0)
                    {
                        // For a brand, the item id comes from the itemdetails row whose subgroupid
                        // is that brand.
                        strSql = "select itemid from itemdetails where subgroupid=?";
                        OdbcCommand cmd = new OdbcCommand(strSql, con, trans);
                        cmd.Parameters.AddWithValue("@subgroupid", lblID.Text);
                        // ExecuteScalar returns null when the brand has no itemdetails row, so
                        // ToString throws and the whole save is rolled back. When several rows
                        // match, only the first itemid is stored.
                        itemid = cmd.ExecuteScalar().ToString();

                        // The values are given without a column list, so their order must match
                        // the FORECAST columns: plan type, target, brand, item, month, year,
                        // quantity.
                        strSqlQuery = "INSERT INTO FORECAST values(?,?,?,?,?,?,?)";

                        cmdUpdate = new OdbcCommand(strSqlQuery, con, trans);
                        cmdUpdate.Parameters.AddWithValue("@plantype", ddlPlantypeList.SelectedValue);
                        cmdUpdate.Parameters.AddWithValue("@targetid", ddlDistributor.SelectedValue);
                        cmdUpdate.Parameters.AddWithValue("@brandid", lblID.Text);
                        cmdUpdate.Parameters.AddWithValue("@itemid", itemid);
                        cmdUpdate.Parameters.AddWithValue("@month", ddlMonth.SelectedValue.ToString());
                        cmdUpdate.Parameters.AddWithValue("@year", ddlYear.SelectedValue.ToString());
                        // The quantity goes in as the typed text. Convert.ToDecimal above only
                        // checked that it parses and is above zero.
                        cmdUpdate.Parameters.AddWithValue("@qty", TxtQty.Text);
                        cmdUpdate.ExecuteNonQuery();
                    }
                }
            }
            else if (ForecastTypeId == "1")
            {
                strSqlQuery = "delete from forecast where plantype=? and targetid = ?";
                strSqlQuery = strSqlQuery + " and month = ? and year = ? ";
                OdbcCommand objCommand = new OdbcCommand(strSqlQuery, con, trans);
                objCommand.Parameters.AddWithValue("@plantype", ddlPlantypeList.SelectedValue.ToString());
                objCommand.Parameters.AddWithValue("@targetid", ddlDistributor.SelectedValue.ToString());
                objCommand.Parameters.AddWithValue("@month", ddlMonth.SelectedValue);
                objCommand.Parameters.AddWithValue("@year", ddlYear.SelectedValue);
                objCommand.ExecuteNonQuery();

                // Ietrate through all rows in grid
                foreach (DataGridItem i in dgForecastList.Items)
                {
                    lblID = (Label)i.FindControl("lblID");
                    TxtQty = (TextBox)i.FindControl("txtQTY");
                    if (lblID.Text != "" && TxtQty.Text != "" && Convert.ToDecimal(TxtQty.Text) > 0)
                    {
                        // Finds the brand that this item belongs to. If there is no brand row,
                        // ExecuteScalar returns null and the whole save is rolled back.
                        strSql = "select subgroupid from itemdetails where groupid='brand' and itemid=?";

                        OdbcCommand cmd1 = new OdbcCommand(strSql, con, trans);
                        cmd1.Parameters.AddWithValue("@itemid", lblID.Text);
                        brandid = cmd1.ExecuteScalar().ToString();

                        // Form Insert Update Query
                        strSqlQuery = "INSERT INTO FORECAST values(?,?,?,?,?,?,?)";

                        cmdUpdate = new OdbcCommand(strSqlQuery, con, trans);
                        cmdUpdate.Parameters.AddWithValue("@plantype", ddlPlantypeList.SelectedValue);
                        cmdUpdate.Parameters.AddWithValue("@targetid", ddlDistributor.SelectedValue);
                        cmdUpdate.Parameters.AddWithValue("@brandid", brandid);
                        cmdUpdate.Parameters.AddWithValue("@itemid", lblID.Text);
                        cmdUpdate.Parameters.AddWithValue("@month", ddlMonth.SelectedValue.ToString());
                        cmdUpdate.Parameters.AddWithValue("@year", ddlYear.SelectedValue.ToString());
                        cmdUpdate.Parameters.AddWithValue("@qty", TxtQty.Text);
                        cmdUpdate.ExecuteNonQuery();
                    }
                }
            }
            // If the type is neither "0" nor "1", nothing has been deleted or inserted, and an
            // empty transaction is committed.
            trans.Commit();
        }
        catch (Exception ex)
        {            
            // Rolls back only when a transaction was begun and is still tied to its connection.
            if (trans != null && trans.Connection != null)
            {
                trans.Rollback();
            }
            lblErrorMsg.Text = "Forecast could not be saved. Please check the entered values and try again.";
            exp.WriteToLog("Forcast: btnUpdate_Click()", ex.ToString());
        }
        finally
        {
            // Closes the connection on success, on failure and on the early return, but only if it
            // was opened.
            if (con.State == System.Data.ConnectionState.Open)
                con.Close();
        }
    }
}
