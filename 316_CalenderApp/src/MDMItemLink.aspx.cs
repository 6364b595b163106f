/*
 * Links one MDM item, taken from the MDMID query string, to a local item. On first load,
 * setLabelValues shows the MDM record's ID, name and volume. Page_Load then looks up the local
 * item whose Item equals that name, keeps its id in a hidden field, and lists candidate items from
 * prSoundexItem as tick boxes. The update button inserts one ItemId/MDMID row, makes the opener
 * refresh and closes the popup. The connection, command, reader and query fields are shared:
 * setLabelValues creates the command that Page_Load reuses, so it has to run first.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using SolsaVan;
using PasswordPolicyCL; 

public partial class MDMItemLink : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    /// <summary>
    /// One connection per page instance, built from the ConnectionString app setting, which both
    /// setLabelValues and Page_Load open and close within the same request.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    /// <summary>
    /// Stays null until setLabelValues creates it for a non-empty MDMID; Page_Load then reuses that
    /// same instance.
    /// </summary>
    OdbcCommand cmd = null;
    OdbcDataReader dr = null;
    /// <summary>
    /// Empty unless the MDMID query string value is present; both lookups and the insert use it.
    /// </summary>
    string MDMID = string.Empty;    
    string query = string.Empty;
    string connectionString = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "MDMItemLink ASPX.CS Class, Page_load Event";                
            if (Request.QueryString["MDMID"] != null)
            {
                MDMID = Request.QueryString["MDMID"];
            }
            Session["ErrorPosition"] = "Before ConfigurationSettings";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (!Page.IsPostBack)
            {
                setLabelValues();
                // ODBC binds ? markers by position, so the name given to AddWithValue is not
                // matched and only the order of parameters counts.
                query = "select c.itemid as ItemId,m.NAME from dbo.MDMItem m inner join dbo.PItem c  on m.NAME=c.Item where m.id= ?";
                Session["ErrorPosition"] = "Before ExecuteReader";
                con.Open();
                // Reuses the command from setLabelValues, which already holds one MDMID parameter;
                // clearing it first keeps exactly one value for the single ? marker.
                cmd.Connection = con;
                cmd.CommandText = query;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@MDMID", MDMID);
                dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    if (dr["ItemId"] != DBNull.Value)
                    {
                        // The hidden field carries this id across the postback to btUpdate_Click,
                        // where it is the fallback when nothing is ticked.
                        hdfItemid.Value = dr["ItemId"].ToString();
                    }                    
                    if (dr["NAME"] != DBNull.Value)
                    {
                        txtItemCode.Text = dr["NAME"].ToString();
                    }

                    Addlink ObjAdd = new Addlink();
                    string SoundexVal = string.Empty;
                    if (dr["NAME"] != DBNull.Value)
                    {
                        SoundexVal = dr["NAME"].ToString();
                        Session["ErrorPosition"] = "Before FillDropDown";
                        // The name, with single quotes doubled, becomes the first argument of
                        // prSoundexItem and the other two are left empty; a name ab'c gives exec
                        // prSoundexItem 'ab''c','',''.
                        DataSet ds = ObjAdd.FillDropDown(connectionString, "PItem", string.Format("exec prSoundexItem '{0}','',''", SoundexVal.Replace("'", "''")));
                        // The list is bound only when at least one row comes back; otherwise it
                        // stays empty.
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
        catch (Exception Ex)
        {
            // Errors are only logged, so the page still renders with whatever fields were filled
            // before the failure.
            exp.WriteToLog("MDMLink.aspx.cs :Page_Load()", Ex.ToString());
        }
        finally
        {
            // The reader is closed before its connection.
            if (dr != null)
            {
                dr.Close();
            }
            con.Close();
        }
    }

    private void setLabelValues()
    {
        try
        {
            Session["ErrorLocation"] = "ItemDetails ASPX.CS Class, setLabelValues()";
            // Both captions take the same BRAND label text.
            lblAutoItem.Text = cmGen.getLabelName("BRAND");            
            lblSoundexCustomer.Text = cmGen.getLabelName("BRAND");                        
            // With no MDMID, only the captions are set and no command is created.
            if (!string.IsNullOrEmpty(MDMID))
            {
                con.Open();
                query = "select ID, Name,Volume__c from dbo.MDMItem where ID=?";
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
                    if (dr["Volume__c"] != DBNull.Value)
                    {
                        lblVolumeValue.Text = dr["Volume__c"].ToString();
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("MDMItemLink.aspx.cs :setLabelValues()", Ex.ToString());
        }
        finally
        {
            con.Close();
        }        
    }
                
    /// <summary>
    /// Records the link between the ticked candidate, else the local item found on load, and this MDM id, then clicks the
    /// opener's refresh button and closes the window. It does nothing when neither is there.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ItemDetails ASPX.CS Class, btUpdate_Click Event";
            string RankCode = string.Empty;
            string ItemName = string.Empty;
            string ItemId;
            if (!string.IsNullOrEmpty(hdfItemid.Value) || !string.IsNullOrEmpty(CheckBoxList1.SelectedValue))
            {
                // A ticked candidate overrides the hidden id; SelectedValue gives only the first
                // ticked item's value, so at most one row is inserted per click.
                ItemId = hdfItemid.Value ;

                if (!string.IsNullOrEmpty(CheckBoxList1.SelectedValue))
                {
                    ItemName = CheckBoxList1.SelectedValue;
                    ItemId = ItemName;
                }
                // Both ids are embedded as quoted literals with their single quotes doubled.
                query = string.Format("insert into dbo.SelsalixItemMDMIntegration(ItemId,MDMID) values('{0}','{1}')", ItemId.Replace("'", "''"), MDMID.Replace("'", "''"));
                Session["ErrorPosition"] = "Before OdbcConnection";
                cmGen.ExecuteSQLStmt(connectionString, query);
                // Clicks the opener's btnSelectedRecord button so that window reloads, then closes
                // this popup.
                string script = "<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();" + "self.window.close();} </script>";
                Response.Write(script);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("MDMLink.aspx.cs :btUpdate_Click()", Ex.ToString());
        }
    }

    /// <summary>
    /// Closes the popup through a client script without saving anything.
    /// </summary>
    protected void btCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void Close()
    {
        string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);
    }

    /// <summary>
    /// Load is wired by hand through InitializeComponent before the base class initialisation runs.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }


    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(Page_Load);
    }
}
