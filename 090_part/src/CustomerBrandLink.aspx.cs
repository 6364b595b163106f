/*
 * Links customers to brands in the CUSTOMERBRANDLINK table, working from either side. On first
 * load the brand dropdown is filled from SUBGROUPMASTER. btnGetList_Click then shows the brand
 * grid for the customer in txt_customer, the customer grid for the brand picked in cmbBrand, or
 * both, and ticks the rows already linked. btnUpdate_Click writes the ticked state back by
 * deleting and re-inserting link rows. Page_Load must run first on every request, because it
 * builds the two ODBC connections that the click handlers share.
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

public partial class CustomerBrandLink : System.Web.UI.Page
{
    /// <summary>
    /// Every handler's catch block passes a method name and the exception text to exp.WriteToLog
    /// and shows nothing to the user; lblErrorMsg is only ever cleared.
    /// </summary>
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    GenClass cmGen = new GenClass();

    string strConn;
    string strSqlQuery;
    /// <summary>
    /// conn and con are built from the same connection string on every request; btnUpdate_Click
    /// runs its deletes on conn and its inserts on con.
    /// </summary>
    OdbcConnection conn;
    OdbcConnection con;
    DataSet dSet;
    TextBox txtBox;
    DateTime dTime;
    OdbcDataReader rdr;
    string strPageName;
    string filename;

    #region EVENTS

    #region PAGE_LOAD

    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on postbacks too, outside the IsPostBack check, so the connections exist
        // before any click handler runs.
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(strConn);
        con = new OdbcConnection(strConn);
        lblErrorMsg.Text = "";
        if (!IsPostBack)
        {
            try
            {
                OdbcDataAdapter oda;
                con.Open();

                lblCustomerList.Text = cmGen.getLabelName("PARTY");
                lblBrandList.Text = cmGen.getLabelName("BRAND");

                dSet = new DataSet();
                string strSql = "Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'BRAND' ORDER BY Name";
                oda = new OdbcDataAdapter(strSql, conn);
                // A CommandTimeout of 0 makes the query wait with no time limit.
                oda.SelectCommand.CommandTimeout = 0;
                // Fill opens conn if it is closed and closes it again afterwards, so the con.Open
                // above does not affect this query.
                oda.Fill(dSet);

                cmbBrand.DataSource = dSet.Tables[0];
                cmbBrand.DataValueField = "Id";
                cmbBrand.DataTextField = "Name";
                cmbBrand.DataBind();
                // The prompt sits at index 0, which is why both click handlers test SelectedIndex
                // > 0. The last two characters of the label are dropped, so an 8-character label
                // keeps its first 6. A label shorter than 2 characters throws, and the error is
                // logged after the list is already bound.
                cmbBrand.Items.Insert(0, "Select " + lblBrandList.Text.Substring(0, (lblBrandList.Text.Length) - 2));
            }
            catch (Exception eLoad)
            {
                exp.WriteToLog("CustomerBrandLink: Page_Load()", eLoad.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                    con.Close();
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }

    }

    #endregion PAGE_LOAD

    #region GridPageIndexChanged

    private void GridPageIndexChanged(Object source, DataGridPageChangedEventArgs e)
    {
        
    }

    #endregion GridPageIndexChanged

    #region btnGetList_Click

    /// <summary>
    /// The list shown depends on the input given. A customer text fills the brand grid, a chosen
    /// brand fills the customer grid, and both inputs fill both grids.
    /// </summary>
    protected void btnGetList_Click(object sender, EventArgs e)
    {
        try
        {
            OdbcCommand cmd;
            string strSql = "";

            divBrand.Visible = false;
            divCustomer.Visible = false;
            // The Update button appears only when at least one input is set, and it stays visible
            // on later postbacks.
            if (txt_customer.Text != "" || cmbBrand.SelectedIndex > 0)
            {
                btnUpdate.Visible = true;
            }

            if (txt_customer.Text != "")
            {
                divBrand.Visible = true;
                #region BRAND_GRID
                strSql = "";
                DataSet dsBrand = new DataSet();
                strSql = "Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'BRAND' ORDER BY Name";
                OdbcDataAdapter oda = new OdbcDataAdapter(strSql, conn);
                oda.SelectCommand.CommandTimeout = 0;
                oda.Fill(dsBrand, "BRAND");
                oda.Dispose();
                conn.Close();

                grdBrand.DataSource = dsBrand.Tables["BRAND"];
                grdBrand.DataBind();
                strSql = "Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'BRAND' and id in (select brandid from CUSTOMERBRANDLINK where customerId = ?) ORDER BY Name";
                // The first character of the hidden field is dropped to get the customer id. An
                // empty field throws, which is logged, and the brand grid is left bound with no
                // boxes ticked.
                string strCustomerId = hdfCustomerid.Value.ToString().Remove(0, 1);
                conn.Open();
                // The same query is run once per grid row, so the number of queries grows with the
                // number of brands. Each reader is closed before the next row's query.
                foreach (GridViewRow gr in grdBrand.Rows)
                {
                    cmd = new OdbcCommand();
                    cmd = new OdbcCommand(strSql, conn);
                    cmd.Parameters.AddWithValue("?", strCustomerId);
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        string strv = rdr[0].ToString();
                        // A row is ticked when the text of its txtBrand box equals an Id returned
                        // for the customer.
                        TextBox grdval = (TextBox)gr.FindControl("txtBrand");
                        if (grdval.Text == strv)
                        {
                            CheckBox cb = (CheckBox)gr.FindControl("chkboxBrand");
                            cb.Checked = true;
                        }
                    }
                    rdr.Close();
                }
                #endregion
            }

            if (cmbBrand.SelectedIndex > 0)
            {
                divCustomer.Visible = true;
                #region Customer list
                strSql = "";
                DataSet dsCustomer = new DataSet();
                // Inactive customers get " (CLOSED)" appended to their names. An isActive value
                // other than 0 or 1 yields a NULL name.
                strSql = "SELECT CUSTOMERID AS ID,CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end AS NAME FROM PCUSTOMER ORDER BY PARTY";
                OdbcDataAdapter oda = new OdbcDataAdapter(strSql, conn);
                oda.SelectCommand.CommandTimeout = 0;
                oda.Fill(dsCustomer, "CUSTOMER");
                oda.Dispose();
                conn.Close();

                grdCustomer.DataSource = dsCustomer.Tables["CUSTOMER"];
                grdCustomer.DataBind();

                strSql = "Select customerid from CUSTOMERBRANDLINK where BrandId = ?";
                conn.Open();
                foreach (GridViewRow gr in grdCustomer.Rows)
                {
                    cmd = new OdbcCommand();
                    cmd = new OdbcCommand(strSql, conn);
                    // The brand id comes from the dropdown value, which is bound to
                    // SUBGROUPMASTER.Id.
                    cmd.Parameters.AddWithValue("?", cmbBrand.SelectedValue);
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        string strv = rdr[0].ToString();
                        TextBox grdval = (TextBox)gr.FindControl("txtCustomer");
                        if (grdval.Text == strv)
                        {
                            CheckBox cb = (CheckBox)gr.FindControl("chkboxCustomer");
                            cb.Checked = true;
                        }
                    }
                    rdr.Close();

                }
                #endregion
            }
            
        }
        catch (Exception eGet)
        {
            exp.WriteToLog("CustomerBrandLink: btnGetList_Click()", eGet.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    #endregion btnGetList_Click

    #region btnUpdate_Click

    /// <summary>
    /// Saves the ticked rows as the complete link set for the customer, the brand, or both. It
    /// relies on the grids that btnGetList_Click bound in an earlier request.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            OdbcCommand cmd1, cmd2;
            CheckBox cb;
            TextBox txtv;
            conn.Open();
            con.Open();
            cmd1 = new OdbcCommand();

            if (txt_customer.Text != "")
            {
                string strCustomerId = hdfCustomerid.Value.ToString().Remove(0, 1);
                // All existing links for the customer are removed first, so unticked brands end up
                // unlinked and the ticked ones are re-added below.
                cmd1 = new OdbcCommand("Delete from CUSTOMERBRANDLINK where CustomerId=?", conn);
                cmd1.Parameters.AddWithValue("?", strCustomerId);
                cmd1.ExecuteNonQuery();

                foreach (GridViewRow gr in grdBrand.Rows)
                {
                    cb = (CheckBox)gr.FindControl("chkboxBrand");
                    txtv = (TextBox)gr.FindControl("txtBrand");

                    if (cb.Checked)
                    {
                        // The values are given by position, with customer id first and brand id
                        // second; the brand branch below keeps the same order.
                        cmd2 = new OdbcCommand("insert into CUSTOMERBRANDLINK values (?,?)", con);
                        cmd2.Parameters.AddWithValue("?", strCustomerId);
                        cmd2.Parameters.AddWithValue("?", txtv.Text);
                        cmd2.ExecuteNonQuery();
                    }
                }
            }

            // When both inputs are set, this branch runs after the customer branch and wins for
            // their shared pair. For customer C and brand B, a link (C,B) inserted above is
            // deleted here and comes back only if C is ticked in the customer grid.
            if (cmbBrand.SelectedIndex > 0)
            {
                cmd1 = new OdbcCommand("Delete from CUSTOMERBRANDLINK where BrandId=?", conn);
                cmd1.Parameters.AddWithValue("?", cmbBrand.SelectedValue);
                cmd1.ExecuteNonQuery();

                foreach (GridViewRow gr in grdCustomer.Rows)
                {
                    cb = (CheckBox)gr.FindControl("chkboxCustomer");
                    txtv = (TextBox)gr.FindControl("txtCustomer");

                    if (cb.Checked)
                    {
                        cmd2 = new OdbcCommand("insert into CUSTOMERBRANDLINK values (?,?)", con);
                        cmd2.Parameters.AddWithValue("?", txtv.Text);
                        cmd2.Parameters.AddWithValue("?", cmbBrand.SelectedValue);
                        cmd2.ExecuteNonQuery();
                    }
                }
            }

            // Both grids are hidden after saving, so btnGetList must be clicked again to see the
            // result.
            divCustomer.Visible = false;
            divBrand.Visible = false;
           
        }
        catch (Exception eGridEvent)
        {
            exp.WriteToLog("DistributorOpeningStock: btnUpdate_Click()", eGridEvent.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    #endregion btnUpdate_Click

    #region dgCustomerList_PageIndexChanged

    protected void dgCustomerList_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        
    }

    #endregion dgCustomerList_PageIndexChanged

    #endregion EVENTS-END

}
