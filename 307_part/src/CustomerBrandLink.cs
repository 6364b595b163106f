/*
 * Maintains the customer-to-brand links stored in CUSTOMERBRANDLINK, editable from either side. On
 * first load it fills the brand drop-down. btnGetList_Click can show two grids, alone or together:
 * every brand, with those linked to the typed customer ticked, and every customer, with those
 * linked to the chosen brand ticked. btnUpdate_Click rewrites the links for whichever side has
 * input. It deletes every existing row for that customer or brand, then inserts one row per ticked
 * checkbox in the grid rows restored from the previous postback.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Configuration;
using System.Web.UI.WebControls.Expressions;
using System.Data.Odbc;

public class CustomerBrandLink : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager1;
    protected Label lblCustomerList;
    protected TextBox txt_customer;
    protected AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected HiddenField hdfCustomerid;
    protected Button btnGetList;
    protected Label lblBrandList;
    protected DropDownList cmbBrand;
    protected Label lblErrorMsg;
    protected GridView grdBrand;
    protected HtmlGenericControl divBrand;
    protected GridView grdCustomer;
    protected HtmlGenericControl divCustomer;
    protected Button btnUpdate;
    protected HtmlForm Form1;

    private Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    GenClass cmGen = new GenClass();   
    string strConn;
    string strSqlQuery;
    /// <summary>
    /// Two connections built from the same connection string in Page_Load on every request;
    /// btnUpdate_Click runs its deletes on conn and its inserts on con while both are open.
    /// </summary>
    OdbcConnection conn;
    OdbcConnection con;

    DataSet dSet;
    TextBox txtBox;

    DateTime dTime;
    OdbcDataReader rdr;
    String strPageName;
    private string filename;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Connections are rebuilt here each request because a page instance and its fields do not
        // survive between postbacks.
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(strConn);        
        con = new OdbcConnection(strConn);
        lblErrorMsg.Text = "";

        // Labels and brand items are filled only on first load; on postbacks the drop-down keeps
        // its items and selection through view state.
        if (!IsPostBack)
        {
            try
            {
                con.Open();
                lblCustomerList.Text = cmGen.getLabelName("PARTY");
                lblBrandList.Text = cmGen.getLabelName("BRAND");

                dSet = new DataSet();
                OdbcDataAdapter odbcDTAdapter = new OdbcDataAdapter("Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'BRAND' ORDER BY Name", conn);
                odbcDTAdapter.SelectCommand.CommandTimeout = 0;
                // Fill opens conn itself when it is closed and closes it again afterwards, so this
                // query needs no explicit Open on conn.
                odbcDTAdapter.Fill(dSet);
                cmbBrand.DataSource = dSet.Tables[0];
                cmbBrand.DataValueField = "Id";
                cmbBrand.DataTextField = "Name";
                cmbBrand.DataBind();
                // Inserts a prompt at index 0 built from the brand label minus its last two
                // characters, so a label "Brand :" gives "Select Brand". The handlers below rely
                // on this and treat SelectedIndex > 0 as a real brand. A label shorter than two
                // characters throws here, and the exception is only logged.
                cmbBrand.Items.Insert(0, "Select " + lblBrandList.Text.Substring(0, lblBrandList.Text.Length - 2));
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerBrandLink: Page_Load()", ex.ToString());
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }        
    }

    private void GridPageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        
    }

    protected void btnGetList_Click(object sender, EventArgs e)
	{
        try
        {
            // Both grids start hidden and are shown only for a side that has input; with an empty
            // customer box and the prompt selected nothing is shown.
            divBrand.Visible = false;
            divCustomer.Visible = false;
            if (txt_customer.Text != "" || cmbBrand.SelectedIndex>0)
            {
                btnUpdate.Visible = true;
            }
            // Customer side: the grid lists every brand, then the customer's existing links are
            // ticked.
            if (txt_customer.Text != "")
            {
                divBrand.Visible = true;
                string strSqlQuery = "";
                DataSet dSet = new DataSet();

                strSqlQuery = "Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'BRAND' ORDER BY Name";
                OdbcDataAdapter odbcDTAdapter = new OdbcDataAdapter(strSqlQuery, conn);
                odbcDTAdapter.SelectCommand.CommandTimeout = 0;
                odbcDTAdapter.Fill(dSet, "BRAND");
                odbcDTAdapter.Dispose();
                conn.Close();
                grdBrand.DataSource = dSet.Tables["BRAND"];
                grdBrand.DataBind();

                // The hidden customer value loses its first character before being used as the id,
                // and single quotes are doubled so a value such as ab'c is sent as ab''c inside
                // the literal.
                strSqlQuery = "Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'BRAND' and id in (select brandid from CUSTOMERBRANDLINK where customerId ='" + hdfCustomerid.Value.ToString().Remove(0, 1).Replace("'", "''") + "') ORDER BY Name";
                // conn was closed after the Fill above, so it is reopened for the readers in the
                // loop.
                conn.Open();
                // For each grid row the link query runs again and every returned brand id is
                // compared with the row's hidden txtBrand text; a match ticks chkboxBrand. With 50
                // brands and 3 links this runs the query 50 times and makes 150 comparisons.
                foreach (GridViewRow gv in grdBrand.Rows)
                {
                    OdbcCommand OdbcCmd = new OdbcCommand();
                    OdbcCmd = new OdbcCommand(strSqlQuery, conn);
                    rdr = OdbcCmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        string id = rdr[0].ToString();
                        TextBox t = (TextBox)gv.FindControl("txtBrand");
                        if (t.Text == id)
                        {
                            CheckBox chkbx = (CheckBox)gv.FindControl("chkboxBrand");
                            chkbx.Checked = true;
                        }
                    }
                    // The reader is closed before the next row executes a command on the same
                    // connection.
                    rdr.Close();
                }
            }

            // Brand side, independent of the customer side; both run in one click when a customer
            // is typed and a brand is chosen.
            if (cmbBrand.SelectedIndex > 0)
            {
                divCustomer.Visible = true;
                string strSqlQuery1 = "";
                DataSet dSet1 = new DataSet();

                // Lists every customer, with " (CLOSED)" appended to the trimmed name when
                // isActive is 0; the CASE has no ELSE, so any other isActive value yields a NULL
                // name.
                strSqlQuery1 = "SELECT CUSTOMERID AS ID,CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end AS NAME FROM PCUSTOMER ORDER BY PARTY";
                OdbcDataAdapter odbcDTAdapter1 = new OdbcDataAdapter(strSqlQuery1, conn);
                odbcDTAdapter1.SelectCommand.CommandTimeout = 0;
                odbcDTAdapter1.Fill(dSet1, "CUSTOMER");
                odbcDTAdapter1.Dispose();
                conn.Close();
                grdCustomer.DataSource = dSet1.Tables["CUSTOMER"];
                grdCustomer.DataBind();



                // Fetches the customer ids already linked to the selected brand, with quotes in
                // the selected value doubled.
                strSqlQuery1 = "Select customerid from CUSTOMERBRANDLINK where BrandId ='" + cmbBrand.SelectedValue.Replace("'", "''") + "'";
                conn.Open();
                // Same per-row matching as the brand grid, comparing with txtCustomer and ticking
                // chkboxCustomer.
                foreach (GridViewRow gv in grdCustomer.Rows)
                {
                    OdbcCommand OdbcCmd1 = new OdbcCommand();
                    OdbcCmd1 = new OdbcCommand(strSqlQuery1, conn);
                    rdr = OdbcCmd1.ExecuteReader();
                    while (rdr.Read())
                    {
                        string id = rdr[0].ToString();
                        TextBox t = (TextBox)gv.FindControl("txtCustomer");
                        if (t.Text == id)
                        {
                            CheckBox chkbx = (CheckBox)gv.FindControl("chkboxCustomer");
                            chkbx.Checked = true;
                        }
                    }
                    rdr.Close();
                }
            }            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerBrandLink: btnGetList_Click()", ex.ToString());
        }
        finally
        {
            // Closes conn if an exception left it open partway through a loop.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }

    /// <summary>
    /// Replaces the links for each side that has input. It deletes every existing row for that
    /// customer or brand, then inserts one row per ticked checkbox, taking the other id from the
    /// row's hidden text box.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // Both connections are opened up front: conn carries the deletes and con the inserts.
            conn.Open();
            con.Open();
            if (txt_customer.Text != "")
            {
                // Uses the same first-character removal and quote doubling as btnGetList_Click for
                // the customer id.
                OdbcCommand deleteOdbcCmd = new OdbcCommand("Delete from CUSTOMERBRANDLINK where CustomerId='" + hdfCustomerid.Value.ToString().Remove(0, 1).Replace("'", "''") + "'", conn);
                deleteOdbcCmd.ExecuteNonQuery();

                foreach (GridViewRow gv in grdBrand.Rows)
                {
                    CheckBox chkbx = (CheckBox)gv.FindControl("chkboxBrand");
                    TextBox t = (TextBox)gv.FindControl("txtBrand");
           
                    // Unticked rows insert nothing, so clearing every box leaves the customer with
                    // no links.
                    if (chkbx.Checked == true)
                    {
                        // Values are positional, customer id first and brand id second, the same
                        // order the brand-side insert below uses.
                        OdbcCommand OdbcCmd = new OdbcCommand("insert into CUSTOMERBRANDLINK values ('" + hdfCustomerid.Value.ToString().Remove(0, 1).Replace("'", "''") + "','" + t.Text.Replace("'", "''") + "')", con);
                        OdbcCmd.ExecuteNonQuery();
                    }
                }
            }

            // When both sides have input this runs after the customer-side rewrite, so the link
            // between that customer and brand ends up decided by the customer's row in
            // grdCustomer, not by the brand's row in grdBrand.
            if (cmbBrand.SelectedIndex > 0)
            {
                OdbcCommand deleteOdbcCmd1 = new OdbcCommand("Delete from CUSTOMERBRANDLINK where BrandId='" + cmbBrand.SelectedValue.Replace("'", "''") + "'", conn);
                deleteOdbcCmd1.ExecuteNonQuery();

                foreach (GridViewRow gv in grdCustomer.Rows)
                {
                    CheckBox chkbx = (CheckBox)gv.FindControl("chkboxCustomer");
                    TextBox t = (TextBox)gv.FindControl("txtCustomer");

                    if (chkbx.Checked == true)
                    {
                        OdbcCommand OdbcCmd1 = new OdbcCommand("insert into CUSTOMERBRANDLINK values ('" + t.Text.Replace("'", "''") + "','" + cmbBrand.SelectedValue.Replace("'", "''") + "')", con);
                        OdbcCmd1.ExecuteNonQuery();
                    }
                }
            }

            // Grids are hidden after saving; btnGetList must be clicked again to see the stored
            // state.
            divCustomer.Visible = false;
            divBrand.Visible = false;

            
        }
        catch (Exception ex)
        {
            // No transaction spans the deletes and inserts, so if a command fails midway the rows
            // already deleted or inserted stay and the error is only logged.
            exp.WriteToLog("DistributorOpeningStock: btnUpdate_Click()", ex.ToString());
        }        
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void dgCustomerList_PageIndexChanged(Object source, DataGridPageChangedEventArgs e)
    {
    }
}
