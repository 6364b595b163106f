/*
 * Shows one MDM customer, chosen by the MDMID query string, and links it to a local customer
 * through a row in dbo.SelsalixCustomerMDMIntegration. Page_Load first calls setLabelValues, which
 * fills the detail labels and creates the shared command. It then looks up a local customer with
 * exactly the same name and lists similar customers from prSoundexCustomer in a check box list.
 * The connection field is opened and closed in each step, so setLabelValues must run before the
 * lookup that reuses cmd. Update inserts the link, clicks the opener's btnSelectedRecord and
 * closes the window; Cancel only closes it.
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
using System.Data.SqlClient;
using AjaxControlToolkit;

public partial class MDMLink : System.Web.UI.Page
{
    /// <summary>
    /// Created in setLabelValues and reused by Page_Load; the second query in Page_Load overwrites
    /// the reader field.
    /// </summary>
    OdbcCommand cmd;
    OdbcDataReader dr;
    GenClass cmGen = new GenClass();
    /// <summary>
    /// One connection per page instance, opened and closed separately by setLabelValues and
    /// Page_Load.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    string MDMID = string.Empty;
    string query = string.Empty;
    string connectionString = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "MDMLink ASPX.CS Class, Page_load Event";
            // Without the MDMID parameter, MDMID stays empty and no MDM record is read.
            if (Request.QueryString["MDMID"] != null)
            {
                MDMID = Request.QueryString["MDMID"];
            }
            Session["ErrorPosition"] = "Before ConfigurationSettings";
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            if (!Page.IsPostBack)
            {
              

                setLabelValues();

                // Matches the MDM record to a local customer by exact equality of MDMCustomer.NAME
                // and PCustomer.Party; only the first row read is used.
                query = @"select c.customerid as CustomerId,m.NAME from dbo.MDMCustomer m inner join dbo.PCustomer c  on m.NAME=c.Party where m.id=?";
                Session["ErrorPosition"] = "Before ExecuteReader";
                // Reopening works because setLabelValues closed the connection in its finally
                // block. cmd exists only when setLabelValues ran with a non-empty MDMID; otherwise
                // this use of cmd throws and the catch logs it.
                con.Open();
                cmd.Connection = con;
                cmd.CommandText = query;
                // Parameters are cleared because cmd still holds the @ID value bound in
                // setLabelValues.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@MDMID", MDMID);
                dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    if (dr["CustomerId"] != DBNull.Value)
                        hdfCustomerid.Value = dr["CustomerId"].ToString();
                    if (dr["NAME"] != DBNull.Value)
                        txtCustomerCode.Text = dr["NAME"].ToString();

                    Addlink objloadAddlink = new Addlink();
                    string Customer = string.Empty;
                    if (dr["NAME"] != DBNull.Value)
                    {
                        Customer = dr["NAME"].ToString();

                        Session["ErrorPosition"] = "Before FillDropDown";
                        // The customer name, with quotes doubled, is the first argument to
                        // prSoundexCustomer. The list is bound only when the first table has rows,
                        // each shown by its Details text with id as the value.
                        DataSet ds1 = objloadAddlink.FillDropDown(connectionString, "CustomerMaster", string.Format("exec prSoundexCustomer '{0}','',''", Customer.Replace("'", "''")));
                        if (ds1 != null)
                        {
                            if (ds1.Tables.Count > 0)
                            {
                                if (ds1.Tables[0].Rows.Count > 0)
                                {
                                    CheckBoxList1.DataSource = ds1.Tables[0];
                                    CheckBoxList1.DataTextField = "Details";
                                    CheckBoxList1.DataValueField = "id";
                                    CheckBoxList1.DataBind();
                                }
                            }
                        }
                    }

                }

             



            }


        }
        catch (Exception Ex)
        {
            exp.WriteToLog("MDMLink.aspx.cs :Page_Load()", Ex.ToString());
        }
        finally
        {
            // The reader is closed before the connection, even when the lookup failed.
            if (dr != null) dr.Close();
            con.Close();
        }
    }
    private void setLabelValues()
    {
        try
        {
            Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, setLabelValues()";
            lblAutoCustomer.Text = cmGen.getLabelName("PARTY");
            lblSoundexCustomer.Text = cmGen.getLabelName("PARTY");
            // With no MDMID the labels keep their markup text and no command is created.
            if (string.IsNullOrEmpty(MDMID) == false)
            {
                con.Open();
                query = "select ID,NAME,ADDRESS__C,PINCODE__C,OUTLET_CONTACT_PERSON__C from dbo.MDMCustomer where ID=?";
                cmd = new OdbcCommand();
                cmd.Connection = con;
                cmd.CommandText = query;
                cmd.Parameters.AddWithValue("@ID", MDMID);
                Session["ErrorPosition"] = "Before ExecuteReader";
                dr = cmd.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader";
                if (dr.Read())
                {
                    if (dr["ID"] != DBNull.Value)
                        lblMDMIDValue.Text = dr["ID"].ToString();
                    if (dr["NAME"] != DBNull.Value)
                        lblNameValue.Text = dr["NAME"].ToString();
                    if (dr["ADDRESS__C"] != DBNull.Value)
                        lblAddressValue.Text = dr["ADDRESS__C"].ToString();
                    if (dr["PINCODE__C"] != DBNull.Value)
                        lblPinValue.Text = dr["PINCODE__C"].ToString();
                    if (dr["OUTLET_CONTACT_PERSON__C"] != DBNull.Value)
                        lblContactPersonValue.Text = dr["OUTLET_CONTACT_PERSON__C"].ToString();

                }
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("MDMLink.aspx.cs :setLabelValues()", Ex.ToString());
        }
        finally
        {
            con.Close();
        }
    }
    /// <summary>
    /// Load is wired to Page_Load by hand through InitializeComponent before the base class runs
    /// its own init.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);

    }
    protected void btUpdate_Click(object sender, EventArgs e)
    {

        try
        {
            Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, btUpdate_Click Event";
            // No link is written unless Page_Load found a customer whose name matches, since that
            // is the only place the hidden field is set; a customer ticked in the list is linked in its place.
            if (!string.IsNullOrEmpty(hdfCustomerid.Value))
            {
                string customerid = hdfCustomerid.Value;
                // SelectedValue is the value of the first ticked item, so when several are ticked
                // only the lowest-indexed one is linked.
                if (!string.IsNullOrEmpty(CheckBoxList1.SelectedValue))
                {
                    customerid = CheckBoxList1.SelectedValue;
                }
                // Both values have their single quotes doubled before being placed into the insert
                // text.
                query = string.Format(@"insert into dbo.SelsalixCustomerMDMIntegration(CustomerId,MDMID) values('{0}','{1}')",customerid.Replace("'", "''"), MDMID.Replace("'", "''"));

                Session["ErrorPosition"] = "Before OdbcConnection";

                

                cmGen.ExecuteSQLStmt(connectionString, query);

                // Reached only when the insert did not throw; otherwise the error is logged and
                // the window stays open.
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");


            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("MDMLink.aspx.cs :btUpdate_Click()", Ex.ToString());
        }
    }
    protected void btCancel_Click(object sender, EventArgs e)
    {
        Close();
    }
    /// <summary>
    /// Writes a script that closes the browser window into the response output.
    /// </summary>
    private void Close()
    {

        //JavaScript to be run on client
        String Name = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(Name);
    }
}
