/*
 * Lets a user link a new party record in SelrarenNewParty to an existing customer. On first load
 * BindData fills the party's details and stores its user id in Session. BindList then uses that id
 * to offer the user's customers whose names sound like the outlet name, so it must run after
 * BindData. btnUpdate_Click saves the chosen customer id as targetId, then through script clicks
 * btnGo on the opener window and closes this one.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Collections.Generic;

public partial class SelrarenNewPartyDetails : System.Web.UI.Page
{
    #region Global Variable declaration

    private string connectionString;

    Export exp = new Export();
    GenClass objGen = new GenClass();
    SqlConnection sqlConn;
    SqlCommand sqlCmd;
    string strRouteId = "";
    Object strTargetId = "";

    #endregion

    #region Events

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "SelrarenNewPartyLinking.aspx.cs Class, Page_load Event";
        Session["ErrorPosition"] = "Before SqlConnection";

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        if (!Page.IsPostBack)
        {
            BindData();
            BindList();
        }
    }
    #endregion

    #region Private Methods
    private void BindData()
    {
        try
        {
            Session["ErrorLocation"] = "SelrarenNewPartyLinking.aspx.cs Class, BindData Event";

            txtSearch.Text = "";
            rblOutletName.SelectedIndex = -1;

            sqlConn = new SqlConnection(connectionString);

            // format pads userid to 15 digits, e.g. 42 becomes "000000000000042"; that text goes
            // into Session and becomes BindList's @UserId.
            string strSelect = "select Id,partyid,outletName,contactNumber,ownersName,outletAddress, format(userid,'000000000000000') as userid,targetId from SelrarenNewParty where partyid = @PartyId";
            sqlCmd = new SqlCommand(strSelect, sqlConn);
            sqlCmd.Parameters.AddWithValue("@PartyId", Request["partyid"] ?? "");
            sqlConn.Open();

            Session["ErrorPosition"] = "Before ExecuteSQL";
            SqlDataReader rdReader = sqlCmd.ExecuteReader();

            if (rdReader != null)
            {
                // If several rows share the partyid, each overwrites the labels and Session value,
                // so the last row wins.
                while (rdReader.Read())
                {
                    lbloutletName.Text = rdReader["outletName"].ToString();
                    lblcontactnumber.Text = rdReader["contactNumber"].ToString();
                    lbloutletAddress.Text = rdReader["outletAddress"].ToString();
                    lblOwnerName.Text = rdReader["ownersName"].ToString();
                    hdfPartyid.Value = Request.QueryString["partyid"];
                    strRouteId = Request.QueryString["RouteId"];
                    if (!string.IsNullOrEmpty(strRouteId))
                    {
                        // The route name is looked up only when RouteId is given; quotes are
                        // doubled so the id stays inside the SQL literal.
                        lblRouteNameI.Text = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from routeMaster where Id='" + strRouteId.Replace("'", "''") + "'");
                    }
                    else
                    {
                        lblRouteNameI.Text = "";
                    }

                    strTargetId = rdReader["targetId"];
                    // An existing link shows the linked customer's Party name in the search box;
                    // otherwise the outlet name is offered as search text.
                    if (strTargetId != System.DBNull.Value && strTargetId != null && strTargetId != "")
                    {
                        txtSearch.Text = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Party from Pcustomer where CustomerID='" + strTargetId.ToString().Replace("'", "''") +"'");
                    }
                    else
                    {
                        txtSearch.Text = rdReader["outletName"].ToString();
                    }
                    
                    Session["SelrarenNewPartyUserId"] = rdReader["UserId"].ToString();
                    // A party that is already linked hides the Add button.
                    if (rdReader["targetid"].ToString() != "" && rdReader["targetid"].ToString() != null)
                        btnAdd.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelrarenNewPartyLinking.aspx.cs : Page_Load()", ex.ToString());
        }
        finally
        {
            // Runs whether or not the read failed.
            sqlConn.Close();
        }
    }

    private void BindList()
    {
        string strSearch;
        try
        {
            sqlConn = new SqlConnection(connectionString);

            // Request[...] searches the query string, form, cookies and server variables; a
            // missing value is sent as an empty string.
            strSearch = Request["outletName"];

            // Candidates are customers assigned to the user in customerdivisionsalesman whose
            // party name has the same SOUNDEX code as the outlet name. Display text joins party,
            // area, branch, licence type, licence number and the bracketed user address; under SQL
            // Server's default a NULL in any part makes Party NULL, which reads back as "".
            string strSelect = "Select distinct pcustomer.CustomerId, pcustomer.party+','+pcustomer.AREA+','+pcustomer.BRANCH+','+pcustomer.LICENCETYPE+','+ pcustomer.LICENCENO + ',[ '+usermaster.Address+' ]' as Party from pcustomer,usermaster where customerid in" +
                               "(select customerid from customerdivisionsalesman where  UserId = @UserId ) and usermaster.Id = @UserId and soundex(pcustomer.Party) = soundex(@OutletName) ";
            sqlCmd = new SqlCommand(strSelect, sqlConn);
            sqlCmd.Parameters.AddWithValue("@UserId", Convert.ToString(Session["SelrarenNewPartyUserId"]));
            sqlCmd.Parameters.AddWithValue("@OutletName", strSearch ?? "");
            sqlConn.Open();

            SqlDataReader rdReader = sqlCmd.ExecuteReader();
            Dictionary<string,string> objCheckDuplicate = new Dictionary<string,string>();

            if (rdReader != null)
            {
                while (rdReader.Read())
                {
                    // A customer can come back more than once when its joined text differs, so
                    // only the first row per CustomerId is kept.
                    if(! objCheckDuplicate.ContainsKey(rdReader["CustomerId"].ToString()))
                        objCheckDuplicate.Add(rdReader["CustomerId"].ToString(), rdReader["Party"].ToString());
                }

                foreach (KeyValuePair<string, string> pair in objCheckDuplicate)
                {
                    rblOutletName.Items.Add(new ListItem(pair.Value, pair.Key));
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
   
    #endregion

    /// <summary>
    /// Exactly one source must be chosen: a radio item, or else the id posted in hfCustomerId.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        string strSelectedCustomerId = "";
        // Both search text and a radio item set: warn and stop without saving.
        if (txtSearch.Text != "" && rblOutletName.SelectedIndex != -1)
        {
            ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Please select only single party!')", true);
            return;
        }
        else if(rblOutletName.SelectedIndex == -1)
        {
            // Read raw from the posted form by UniqueID; a missing value becomes "" below and sets
            // targetId to an empty string.
            strSelectedCustomerId = Request.Form[hfCustomerId.UniqueID];
        }
        else
        {
            strSelectedCustomerId = rblOutletName.SelectedValue;
        }

        try
        {
            sqlConn = new SqlConnection(connectionString);

            string strUpdate = "UPDATE SelrarenNewParty set targetId = @TargetId where partyid = @PartyId";
            sqlCmd = new SqlCommand(strUpdate, sqlConn);
            sqlCmd.Parameters.AddWithValue("@TargetId", strSelectedCustomerId ?? "");
            sqlCmd.Parameters.AddWithValue("@PartyId", hdfPartyid.Value ?? "");
            sqlConn.Open();
            sqlCmd.ExecuteNonQuery();

            // After saving, clicks btnGo on the opener and closes this popup; this needs an opener
            // holding that element.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerDetails.aspx.cs:In btnUpdate_Click Function", ex.ToString());
            errLbl.Text="Error while SelrarenNewParty update the.";
        }
        finally
        {
            // Only reached when the guard above let the call through, so this condition always
            // holds and the connection is always closed.
            if (!(txtSearch.Text != "") || rblOutletName.SelectedIndex == -1)
            {
                sqlConn.Close();
            }
        }
    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtSearch.Text = "";
        rblOutletName.SelectedIndex = -1;
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Refreshes the opener and closes the popup the same way, without saving.
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
    }
}
