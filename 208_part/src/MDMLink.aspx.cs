/*
 * Links one MDMItem record, identified by the MDMID query-string value, to an item, from a popup
 * window. On the first request, setLabelValues shows the record's ID, name and volume. Page_Load
 * then finds a PItem whose Item equals the MDM name and keeps its itemid in a hidden field. It
 * also fills a checkbox list with candidates returned by prSoundexItem for that name.
 * btUpdate_Click inserts the chosen item id with MDMID into the integration table, then triggers a
 * refresh in the opener window and closes the popup. The methods share the con, cmd, dr, query and
 * MDMID fields, so they depend on the order in which they are called.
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

public partial class MDMItemLink : System.Web.UI.Page
{
    #region Global Declaration

    GenClass cmGen = new GenClass();
    /// <summary>
    /// Every method that opens this connection closes it in its own finally block, so it is never
    /// left open between steps.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    /// <summary>
    /// Set in Page_Load, which runs before postback click handlers, so btUpdate_Click sees the same
    /// value.
    /// </summary>
    string MDMID = string.Empty;
    string query = string.Empty;
    string connectionString = string.Empty;
    OdbcCommand cmd;
    OdbcDataReader dr;
    #endregion

    #region Page_Load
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
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            if (!this.Page.IsPostBack)
            {
                // Must run before the join query below: it opens and closes con itself and creates
                // the cmd object that the code after it reuses.
                setLabelValues();

                // The id is placed inside a quoted SQL literal, so single quotes are doubled; an
                // id of o'k becomes 'o''k'.
                query = string.Format("select c.itemid as ItemId,m.NAME from dbo.MDMItem m inner join dbo.PItem c "
                     + " on m.NAME=c.Item where m.id= '{0}'", MDMID.Replace("'", "''"));

                Session["ErrorPosition"] = "Before ExecuteReader";
                con.Open();
                cmd.Connection = con;
                cmd.CommandText = query;
                dr = cmd.ExecuteReader();

                // Only the first matching row is used, even when several PItem rows share the same
                // name.
                if (dr.Read())
                {
                    if (dr["ItemId"] != System.DBNull.Value)
                        hdfItemid.Value = dr["ItemId"].ToString();

                    if (dr["NAME"] != System.DBNull.Value)
                        txtItemCode.Text = dr["NAME"].ToString();

                    Addlink obJAddlink = new Addlink();
                    string strName = string.Empty;

                    if (dr["NAME"] != System.DBNull.Value)
                    {
                        strName = dr["NAME"].ToString();

                        Session["ErrorPosition"] = "Before FillDropDown";
                        DataSet ds = obJAddlink.FillDropDown(connectionString, "PItem",
                            string.Format("exec prSoundexItem '{0}','',''", strName.Replace("'", "''")));

                        // If the procedure returns no rows, the checkbox list stays empty and
                        // btUpdate_Click falls back to the hidden item id.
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
            // Runs even after a logged failure; calling Close on an already closed ADO.NET
            // connection has no effect.
            con.Close();
        }
    }
    #endregion

    private void setLabelValues()
    {
        try
        {
            Session["ErrorLocation"] = "ItemDetails ASPX.CS Class, setLabelValues()";

            lblAutoItem.Text = cmGen.getLabelName("BRAND");
            lblSoundexCustomer.Text = cmGen.getLabelName("BRAND");

            if (!string.IsNullOrEmpty(MDMID))
            {
                con.Open();

                query = string.Format("select ID, Name,Volume__c from dbo.MDMItem where ID='{0}'", MDMID.Replace("'", "''"));

                cmd = new OdbcCommand();
                cmd.Connection = con;
                cmd.CommandText = query;

                Session["ErrorPosition"] = "Before ExecuteReader";
                dr = cmd.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader";

                if (dr.Read())
                {
                    if (dr["ID"] != System.DBNull.Value)
                        lblMDMIDValue.Text = dr["ID"].ToString();

                    if (dr["NAME"] != System.DBNull.Value)
                        lblNameValue.Text = dr["NAME"].ToString();

                    if (dr["Volume__c"] != System.DBNull.Value)
                        lblVolumeValue.Text = dr["Volume__c"].ToString();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MDMItemLink.aspx.cs :setLabelValues()", ex.ToString());
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// Inserts one link row and closes the popup; nothing happens when neither a matched item id
    /// nor a checked candidate exists.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ItemDetails ASPX.CS Class, btUpdate_Click Event";
            string itemId = string.Empty;
            string itemSrcId = string.Empty;

            if (!string.IsNullOrEmpty(hdfItemid.Value) || !string.IsNullOrEmpty(CheckBoxList1.SelectedValue))
            {
                itemId = hdfItemid.Value;

                // SelectedValue gives the first checked item, which overrides the name match;
                // hidden 15 with 42 checked inserts 42, and any further checked boxes are ignored.
                if (!string.IsNullOrEmpty(CheckBoxList1.SelectedValue))
                {
                    itemSrcId = CheckBoxList1.SelectedValue;
                    itemId = itemSrcId;
                }

                query = string.Format("insert into dbo.SelsalixItemMDMIntegration(ItemId,MDMID) " 
                    + "values('{0}','{1}')", itemId.Replace("'", "''"), MDMID.Replace("'", "''"));

                Session["ErrorPosition"] = "Before OdbcConnection";
                cmGen.ExecuteSQLStmt(connectionString, query);
                // Clicks the opener page's btnSelectedRecord so that page reloads its data, then
                // closes this window.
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

    private void Close()
    {
        string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);
    }

    /// <summary>
    /// The Load handler is attached here, before base.OnInit, so Page_Load is registered before the
    /// page raises Load.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new EventHandler(Page_Load);
    }
}
