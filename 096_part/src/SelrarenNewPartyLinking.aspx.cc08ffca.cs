/*
 * Shows one SelrarenNewParty record, chosen by the partyid request value, and links it to a
 * pcustomer entry by storing that customer's id in its targetId column. On first load, BindData
 * fills the labels and search box and saves the record's padded userid in session. BindList then
 * reads that session value to list customers tied to that user whose party name sounds like the
 * outletName request value, so BindData has to run first. The update handler saves the id from the
 * radio list or the posted hfCustomerId value, then refreshes the opener window and closes this
 * one. Every database method reuses the shared sqlConn and sqlCmd fields.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.Collections.Generic;

public class SelrarenNewPartyDetails : System.Web.UI.Page
{
    protected ScriptManager Scriptmanager1;
    protected Label errLbl;
    protected Label lblRouteName;
    protected Label lblRouteNameI;
    protected Label outletName;
    protected Label lbloutletName;
    protected HiddenField hdfPartyid;
    protected Label OwnerName;
    protected Label lblOwnerName;
    protected Label contactnumber;
    protected Label lblcontactnumber;
    protected Label outletAddress;
    protected Label lbloutletAddress;
    protected Label lblParty;
    protected TextBox txtSearch;
    protected AutoCompleteExtender acetxtSearch;
    protected HiddenField hfCustomerId;
    protected Label Label1;
    protected RadioButtonList rblOutletName;
    protected Button btnUpdate;
    protected Button btnAdd;
    protected Button btnReset;
    protected Button btnCancel;
    protected HtmlForm form1;

    /// <summary>
    /// Set in Page_Load on every request, postbacks included, because the button handlers also open
    /// connections with it.
    /// </summary>
    string connectionString;
    Export exp = new Export();
    /// <summary>
    /// Each method replaces this shared connection with a new one and closes it in its finally
    /// block.
    /// </summary>
    SqlConnection sqlConn;
    SqlCommand sqlCmd;
    GenClass objGen = new GenClass();
    string strRouteId = "";
    object strTargetId = "";
    
    protected void Page_Load(object sender, EventArgs e)
    {

        Session["ErrorLocation"] = "SelrarenNewPartyLinking.aspx.cs" + " Class" + ", Page_load Event";
        Session["ErrorPosition"] = "Before SqlConnection";
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Binding runs only on the first request so that postbacks keep the user's text and radio
        // choice. Rebinding would also append the customer list to rblOutletName a second time.
        if (!this.Page.IsPostBack)
        {
            BindData();
            BindList();
        }  
    }
    private void BindData()
    {
        try
        {
            Session["ErrorLocation"] = "SelrarenNewPartyLinking.aspx.cs" + " Class" + ", BindData Event";

            txtSearch.Text="";

            rblOutletName.SelectedIndex = -1;
            sqlConn = new SqlConnection(connectionString);

            // FORMAT pads userid to 15 digits, for example 42 becomes "000000000000042". BindList
            // later sends this string as @UserId.
            string query = "select Id,partyid,outletName,contactNumber,ownersName,outletAddress, format(userid,'000000000000000') as userid,targetId from SelrarenNewParty where partyid = @partyid";

            sqlCmd = new SqlCommand(query, sqlConn);
            // A missing partyid becomes an empty string, which matches no rows and leaves the
            // labels empty.
            sqlCmd.Parameters.AddWithValue("@partyid", Request["partyid"] ?? "");

            sqlConn.Open();

            Session["ErrorPosition"] = "Before ExecuteSQL";

            SqlDataReader sqlReader = sqlCmd.ExecuteReader();

            if (sqlReader != null)
            {

                // If several rows share the partyid, each pass overwrites the controls, so the
                // last row's values are the ones shown.
                while (sqlReader.Read())
                {

                    lbloutletName.Text = sqlReader["outletName"].ToString();
                    lblcontactnumber.Text = sqlReader["contactNumber"].ToString();
                    lbloutletAddress.Text = sqlReader["outletAddress"].ToString();
                    lblOwnerName.Text = sqlReader["ownersName"].ToString();

                    // The party id is kept in a hidden field because btnUpdate_Click reads it on
                    // postback to choose which row to update.
                    hdfPartyid.Value = Request.QueryString["partyid"];

                    strRouteId = Request.QueryString["RouteId"];

                    if (!string.IsNullOrEmpty(strRouteId))
                    {
                        // The route name comes through a different connection-string key. Single
                        // quotes are doubled before the id is placed in the literal.
                        lblRouteNameI.Text = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from routeMaster where Id='" + strRouteId.Replace("'", "''") + "'");
                    }
                    else
                    {
                        lblRouteNameI.Text = "";
                    }

                    strTargetId = sqlReader["targetId"];

                    // An already linked record shows the linked customer's Party in the search
                    // box; an unlinked one shows its own outlet name.
                    if(strTargetId !=DBNull.Value && strTargetId!=null && strTargetId !=(object)"")
                    {
                        txtSearch.Text = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Party from Pcustomer where CustomerID='" + strTargetId.ToString().Replace("'", "''") + "'");
                    }
                    else
                    {
                        txtSearch.Text = sqlReader["outletName"].ToString();
                    }
                    // BindList reads this session value, so it depends on BindData having run
                    // earlier in the same request.
                    Session["SelrarenNewPartyUserId"] = sqlReader["UserId"].ToString();

                    // A record that already has a targetId gets no Add button.
                    if (sqlReader["targetid"].ToString() != "" && sqlReader["targetid"].ToString() != null)
                    {
                        btnAdd.Visible = false;
                    }
                }
            }
        }
        catch (Exception ex)
        {

            exp.WriteToLog("SelrarenNewPartyLinking.aspx.cs : Page_Load()", ex.ToString());
        }
        finally
        {
            sqlConn.Close();

        }
        

    }
    private void BindList()
    {
        try
        {
            sqlConn = new SqlConnection(connectionString);

            string outletName = Request["outletName"];

            // The display text joins party, area, branch, licence type, licence number and the
            // user's address in brackets. SOUNDEX matches names by sound, so "Robert" and "Rupert"
            // (both R163) would both match.
            string query = "Select distinct pcustomer.CustomerId, pcustomer.party+','+pcustomer.AREA+','+pcustomer.BRANCH+','+pcustomer.LICENCETYPE+','+ pcustomer.LICENCENO + ',[ '+usermaster.Address+' ]'" +
               " as Party from pcustomer,usermaster " +
                " where customerid in(select customerid from customerdivisionsalesman where  UserId = @UserId )" +
               " and usermaster.Id = @UserId " +
               " and soundex(pcustomer.Party) = soundex(@outletName) ";
            sqlCmd = new SqlCommand(query, sqlConn);
            sqlCmd.Parameters.AddWithValue("@UserId", Convert.ToString(Session["SelrarenNewPartyUserId"]));
            sqlCmd.Parameters.AddWithValue("@outletName", outletName ?? "");

            sqlConn.Open();

            SqlDataReader sqlReader = sqlCmd.ExecuteReader();

            // Keyed by CustomerId, so a customer that comes back on several rows still gets a
            // single radio item, keeping the first Party text read.
            Dictionary<string, string> dics = new Dictionary<string, string>();


            if (sqlReader != null)
            {

                while (sqlReader.Read())
                {
                    if (!dics.ContainsKey(sqlReader["CustomerId"].ToString()))
                    {
                        dics.Add(sqlReader["CustomerId"].ToString(), sqlReader["Party"].ToString());
                    }
                   
                }
                foreach (var item in dics)
                {
                    rblOutletName.Items.Add(new ListItem(item.Value, item.Key));
                }

               

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelrarenNewPartyLinking.aspx.cs :BindList()", ex.ToString());

        }
        finally
        {
            sqlConn.Close();

        }
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            string pcustomerId = "";
            // BindData always pre-fills txtSearch, so a user who picks a radio item must clear the
            // box first, for example with Reset. Otherwise this alert shows and nothing is saved.
            if (txtSearch.Text != "" && rblOutletName.SelectedIndex!= -1)
            {
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Please select only single party!')", true);
                return;
            }
            if (rblOutletName.SelectedIndex == -1)
            {
                // The value is read straight from the posted form by the control's UniqueID rather
                // than through the control's own property.
                pcustomerId = Request.Form[hfCustomerId.UniqueID];
            }
            else
            {
                pcustomerId = rblOutletName.SelectedValue;
            }
            sqlConn = new SqlConnection(connectionString);

            string strQuery = "UPDATE SelrarenNewParty set targetId = @targetId where partyid = @partyid";
            sqlCmd = new SqlCommand(strQuery, sqlConn);
            // A missing customer id is saved as an empty string, which BindData then treats as
            // unlinked.
            sqlCmd.Parameters.AddWithValue("@targetId", pcustomerId ?? "");
            sqlCmd.Parameters.AddWithValue("@partyid", hdfPartyid.Value ?? "");

            sqlConn.Open();
            sqlCmd.ExecuteNonQuery();
            // Clicking the opener's btnGo refreshes the parent page before this popup closes
            // itself.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
        }
        catch (Exception ex)
        {

            exp.WriteToLog("CustomerDetails.aspx.cs:In btnUpdate_Click Function", ex.ToString());
            errLbl.Text = "Error while SelrarenNewParty update the.";
        }
        finally
        {
            if(!(txtSearch.Text != "") || rblOutletName.SelectedIndex == -1)
            {
                sqlConn.Close();
            }
            
        }
    }
    /// <summary>
    /// Clearing both inputs means the next update takes its id from the hidden field.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtSearch.Text = "";
        rblOutletName.SelectedIndex = -1;
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Refreshes the parent and closes the popup the same way as a successful update, but saves
        // nothing.
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
    }
}
