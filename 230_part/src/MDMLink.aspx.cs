/*
 * Links an MDM customer record, named by the MDMID query-string value, to a customer in PCustomer.
 * On first load setLabelValues shows the MDM record's details and creates the shared command.
 * Page_Load then reuses that command to find a customer whose Party equals the MDM name, and lists
 * similar customers through prSoundexCustomer. btUpdate_Click stores the chosen pairing, clicks a
 * button on the opening window and closes this one. The connection, command and reader are shared
 * fields, so setLabelValues must run before Page_Load's own query.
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
using AjaxControlToolkit;

public partial class MDMLink : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    /// <summary>
    /// One connection per page instance; each method opens it and closes it in a finally block.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    OdbcCommand cmd;
    OdbcDataReader dr;
    string MDMID = string.Empty;
    string query = string.Empty;
    string connectionString = string.Empty;

    /// <summary>
    /// MDMID is read from the query string on every request, so btUpdate_Click still has it on a
    /// postback.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "MDMLink ASPX.CS Class, Page_load Event";
            if (Request.QueryString["MDMID"] != null)
            {
                MDMID = Request.QueryString["MDMID"];
            }
            Session["ErrorPosition"] = "Before ConfigurationSettings";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (!Page.IsPostBack)
            {
                setLabelValues();
                query = "select c.customerid as CustomerId,m.NAME from dbo.MDMCustomer m " +
                              "inner join dbo.PCustomer c  on m.NAME=c.Party where m.id=?";
                Session["ErrorPosition"] = "Before ExecuteReader";
                // setLabelValues closed the connection in its finally, so it is opened again here.
                con.Open();
                // cmd is the object setLabelValues created, which only happens when MDMID is
                // non-empty. Parameters.Clear drops the MDMID added there before it is added
                // again.
                cmd.Connection = con;
                cmd.CommandText = query;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@MDMID", MDMID);
                dr = cmd.ExecuteReader();
                // Only the first match is used; if no PCustomer has exactly that Party name, the
                // hidden id stays empty and btUpdate_Click inserts nothing.
                if (dr.Read())
                {
                    if (dr["CustomerId"] != DBNull.Value)
                    {
                        hdfCustomerid.Value = dr["CustomerId"].ToString();
                    }
                    if (dr["NAME"] != DBNull.Value)
                    {
                        txtCustomerCode.Text = dr["NAME"].ToString();
                    }
                    Addlink link = new Addlink();
                    string name = string.Empty;
                    if (dr["NAME"] != DBNull.Value)
                    {
                        name = dr["NAME"].ToString();                        
                        Session["ErrorPosition"] = "Before FillDropDown";
                        // The name goes into the exec text with single quotes doubled; Details is
                        // shown and id is the value saved on update.
                        DataSet ds = link.FillDropDown(connectionString, "CustomerMaster", string.Format("exec prSoundexCustomer '{0}','',''", name.Replace("'", "''")));
                        // An empty or missing result leaves the checkbox list unbound.
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            CheckBoxList1.DataSource = ds.Tables[0];
                            CheckBoxList1.DataTextField = "Details";
                            CheckBoxList1.DataValueField = "id";
                            CheckBoxList1.DataBind();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MDMLink.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            if (dr != null) dr.Close();
            con.Close();
        }
    }
    /// <summary>
    /// Fills the MDM detail labels and creates cmd for Page_Load. Each column is copied only when
    /// it is not DBNull, so a missing value leaves that label unchanged.
    /// </summary>
    private void setLabelValues()
    {
        try
        {
            Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, setLabelValues()";
            lblAutoCustomer.Text = cmGen.getLabelName("PARTY");
            lblSoundexCustomer.Text = cmGen.getLabelName("PARTY");            
            if (!string.IsNullOrEmpty(MDMID))
            {
                con.Open();
                query = "select ID,NAME,ADDRESS__C,PINCODE__C,OUTLET_CONTACT_PERSON__C from dbo.MDMCustomer where ID=?";
                cmd = new OdbcCommand();
                cmd.Connection = con;
                cmd.CommandText = query;
                cmd.Parameters.AddWithValue("@MDMID", MDMID);
                Session["ErrorPosition"] = "Before ExecuteReader";
                dr = cmd.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader";
                if (dr.Read())
                {
                    if (dr["ID"] != DBNull.Value)
                    {
                        lblMDMIDValue.Text = dr["ID"].ToString();
                    }
                    if (dr["NAME"] != DBNull.Value)
                    {
                        lblNameValue.Text = dr["NAME"].ToString();
                    }
                    if (dr["ADDRESS__C"] != DBNull.Value)
                    {
                        lblAddressValue.Text = dr["ADDRESS__C"].ToString();
                    }
                    if (dr["PINCODE__C"] != DBNull.Value)
                    {
                        lblPinValue.Text = dr["PINCODE__C"].ToString();
                    }
                    if (dr["OUTLET_CONTACT_PERSON__C"] != DBNull.Value)
                    {
                        lblContactPersonValue.Text = dr["OUTLET_CONTACT_PERSON__C"].ToString();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MDMLink.aspx.cs :setLabelValues()", ex.ToString());
        }
        finally
        {
            con.Close();
        }
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Hooks Page_Load to the Load event through InitializeComponent before base initialisation
    /// runs.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        Load += new EventHandler(Page_Load);
    }
    #endregion

    #region Properties
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
    }
    #endregion

    /// <summary>
    /// Acts only when Page_Load found a matching customer id. A checked item in the soundex list
    /// overrides that id; with several checked, SelectedValue returns the first.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, btUpdate_Click Event";           
            string productid = string.Empty;
            if (!string.IsNullOrEmpty(hdfCustomerid.Value))
            {
                string customerid = hdfCustomerid.Value;
                if (!string.IsNullOrEmpty(CheckBoxList1.SelectedValue))
                {
                    customerid = CheckBoxList1.SelectedValue;
                }
                // Quotes in both values are doubled before they are placed in the insert text.
                query = string.Format("insert into dbo.SelsalixCustomerMDMIntegration(CustomerId,MDMID) values('{0}','{1}')", customerid.Replace("'", "''"), MDMID.Replace("'", "''"));
                Session["ErrorPosition"] = "Before OdbcConnection";          
              cmGen.ExecuteSQLStmt(connectionString, query);
                // Clicks btnSelectedRecord on the opener page, then closes this popup.
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MDMLink.aspx.cs :btUpdate_Click()", ex.ToString());
        }
    }
    protected void btCancel_Click(object sender, EventArgs e)
    {
        Close();
    }
    /// <summary>
    /// Writes a window.close script into the response.
    /// </summary>
    private void Close()
    {
        string str = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(str);
    }
}
