/*
 * Shows one MDMItem record, named by the MDMID query-string value, and lets the user link it to an
 * item by writing a row to SelsalixItemMDMIntegration. On the first load setLabelValues fills the
 * detail labels. Page_Load then looks up an item whose Item text equals the record's NAME, keeps
 * its id in hdfItemid, and fills CheckBoxList1 with candidates from prSoundexItem run on that
 * name. btUpdate_Click inserts the pairing, tells the opening window to click its
 * btnSelectedRecord button and closes this popup. The fields con, cmd, dr and query are shared by
 * these methods, and setLabelValues must close con before Page_Load opens it again.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Data.OleDb;

public partial class MDMItemLink : System.Web.UI.Page
{
    OdbcCommand cmd = new OdbcCommand();
    OdbcDataReader dr;
    GenClass cmGen = new GenClass();
    /// <summary>
    /// One connection object serves both first-load queries; OdbcConnection.Open throws if the
    /// connection is already open, which is why setLabelValues closes it in its finally before
    /// Page_Load reopens it.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();


    /// <summary>
    /// Fields are rebuilt on every request, so MDMID is read again from the query string on
    /// postbacks too, where btUpdate_Click needs it for the insert.
    /// </summary>
    string MDMID = string.Empty;
    string query = string.Empty;
    string connectionString = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "MDMItemLink ASPX.CS Class, Page_load Event";
            // Without the parameter MDMID stays empty: setLabelValues skips its lookup and the
            // join below filters on an empty id.
            if (Request.QueryString["MDMID"] != null)
            {
                MDMID = Request.QueryString["MDMID"];
            }

            Session["ErrorPosition"] = "Before ConfigurationSettings";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            if (!this.Page.IsPostBack)
            {
                setLabelValues();


                // The join matches on the item text rather than an id, and only the first returned
                // row is read below.
                query = string.Format("select c.itemid as ItemId,m.NAME from dbo.MDMItem m inner join dbo.PItem c  on m.NAME=c.Item where m.id= '{0}'", EscapeSql(MDMID));

                Session["ErrorPosition"] = "Before ExecuteReader";
                con.Open();
                cmd.Connection = con;
                cmd.CommandText = query;
                dr = cmd.ExecuteReader();

                // With no row, neither hdfItemid nor the candidate list is filled, so
                // btUpdate_Click finds nothing to insert.
                if (dr.Read())
                {
                    if (dr["ItemId"] != System.DBNull.Value)
                    {
                        // Unless a candidate is ticked, Update takes the item id from this field, so it must
                        // be filled on the first load.
                        hdfItemid.Value = dr["ItemId"].ToString();
                    }
                    if (dr["NAME"] != System.DBNull.Value)
                    {
                        txtItemCode.Text = dr["NAME"].ToString();
                    }

                    Addlink cls = new Addlink();

                   
                    string SoundexValue = string.Empty;

                    if (dr["NAME"] != System.DBNull.Value)
                    {
                        
                        SoundexValue = dr["NAME"].ToString();

                        Session["ErrorPosition"] = "Before FillDropDown";
                        // The name goes to prSoundexItem with its quotes doubled and the other two
                        // arguments empty; each returned row shows its Details column and carries
                        // its id as the submitted value.
                        DataSet dsSoundex = cls.FillDropDown(connectionString, "PItem", string.Format("exec prSoundexItem '{0}','',''", EscapeSql(SoundexValue)));
                        if (dsSoundex != null && dsSoundex.Tables.Count > 0 && dsSoundex.Tables[0].Rows.Count > 0)
                        {
                            CheckBoxList1.DataSource = dsSoundex.Tables[0];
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
            // Errors are only logged; the page still renders with whatever was filled before the
            // failure.
            exp.WriteToLog("MDMLink.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// Both captions come from getLabelName with the same key. Details are read only when MDMID is
    /// present, only the first matching row is used, and a NULL column leaves its label unchanged.
    /// </summary>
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
                query = string.Format("select ID, Name,Volume__c from dbo.MDMItem where ID='{0}'", EscapeSql(MDMID));
                cmd = new OdbcCommand();
                cmd.Connection = con;
                cmd.CommandText = query;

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
    /// A ticked candidate overrides hdfItemid; CheckBoxList.SelectedValue gives the first ticked
    /// item, so with hdfItemid 17 and items 42 and 50 ticked, 42 is inserted. With neither set,
    /// nothing happens and the popup stays open.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        try
        {

            Session["ErrorLocation"] = "ItemDetails ASPX.CS Class, btUpdate_Click Event";
            string SoundexIdToBeUpdated = string.Empty;
            if (!string.IsNullOrEmpty(hdfItemid.Value) || !string.IsNullOrEmpty(CheckBoxList1.SelectedValue))
            {
                string Id = hdfItemid.Value;
                string CheckboxlistValue=string.Empty;
                if (!string.IsNullOrEmpty(CheckBoxList1.SelectedValue))
                { 
                    CheckboxlistValue=CheckBoxList1.SelectedValue;
                    Id = CheckboxlistValue;
                }

                query = string.Format("insert into dbo.SelsalixItemMDMIntegration(ItemId,MDMID) values('{0}','{1}')", EscapeSql(Id), EscapeSql(MDMID));
                Session["ErrorPosition"] = "Before OdbcConnection";
                cmGen.ExecuteSQLStmt(connectionString, query);

                // Reached only when ExecuteSQLStmt returns without throwing; the opener is told to
                // refresh through its button before the popup closes.
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");

            }
        }
        catch (Exception ex)
        {
            // No message is shown to the user, and the window stays open after a failure.
            exp.WriteToLog("MDMLink.aspx.cs :btUpdate_Click()", ex.ToString());
        }
    }

    protected void btCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Writes a script into the response that closes the browser window when it runs.
    /// </summary>
    private void Close()
    {
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }

    /// <summary>
    /// Doubles each single quote so the value fits inside a quoted SQL literal, e.g. a'b becomes
    /// a''b; null stays null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }



    #region Web Form Designer generated code
    /// <summary>
    /// Hooks Page_Load to the Load event before base.OnInit runs.
    /// </summary>
    override protected void OnInit(EventArgs e)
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
    #endregion
}
