/*
 * Lets a user link a newly captured party in SelrarenNewParty to an existing customer by writing
 * that customer's id into targetId. On first load, BindData shows the record named by partyid and
 * prefills the search box, and BindList offers customers of the record's user whose names sound
 * like the outletName request value. btnUpdate_Click takes either the radio choice or a
 * hidden-field value and saves it. It then uses script to click btnGo on the opener window and
 * close itself. BindData must run before BindList because it stores the record's user id in
 * Session, which BindList reads.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class SelrarenNewPartyDetails : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass objGen = new GenClass();
    string strRouteId = "";
    string connectionString;
    SqlConnection sqlConn;
    SqlCommand sqlCmd;
    object strTargetId = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // These Session entries are overwritten as the page goes on, recording how far it got.
        Session["ErrorLocation"] = "SelrarenNewPartyLinking.aspx.cs Class, Page_load Event";
        Session["ErrorPosition"] = "Before SqlConnection";
        // The SqlClient queries use this setting, while ReturnScalerById uses the separate ODBC
        // ConnectionString.
        connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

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
            Session["ErrorLocation"] = "SelrarenNewPartyLinking.aspx.cs Class, BindData Event";
            txtSearch.Text = "";
            rblOutletName.SelectedIndex = -1;
            sqlConn = new SqlConnection(connectionString);
            // FORMAT pads userid with leading zeros to 15 digits, e.g. 1234 becomes
            // 000000000001234; that padded text is what goes into Session for BindList.
            string strQuery = "select Id,partyid,outletName,contactNumber,ownersName,outletAddress, format(userid,'000000000000000') as userid,targetId from SelrarenNewParty where partyid = @partyid";
            sqlCmd = new SqlCommand(strQuery, sqlConn);                        
            // Request[...] searches the query string, form, cookies and server variables; a
            // missing value is sent as an empty string.
            sqlCmd.Parameters.AddWithValue("@partyid", Request["partyid"] ?? string.Empty);
            sqlConn.Open();
            Session["ErrorPosition"] = "Before ExecuteSQL";

            SqlDataReader dr = sqlCmd.ExecuteReader();
            if (dr != null)
            {
                // If several rows share the partyid, each overwrites the labels, so the last row
                // read is what shows.
                while (dr.Read())
                {
                    lbloutletName.Text = dr["outletName"].ToString();
                    lblcontactnumber.Text = dr["contactNumber"].ToString();
                    lbloutletAddress.Text = dr["outletAddress"].ToString();
                    lblOwnerName.Text = dr["ownersName"].ToString();
                    hdfPartyid.Value = Request.QueryString["partyid"];
                    strRouteId = Request.QueryString["RouteId"];
                    if (!string.IsNullOrEmpty(strRouteId))
                    {
                        lblRouteNameI.Text = ReturnScalerById("select name from routeMaster where Id=?", strRouteId);
                    }
                    else
                    {
                        lblRouteNameI.Text = "";
                    }

                    strTargetId = dr["targetId"];
                    // A null or DBNull targetId falls to the else branch and the outlet name
                    // becomes the search text; otherwise the linked customer's Party name is
                    // looked up.
                    if(strTargetId != DBNull.Value && strTargetId != null && strTargetId!= (object)"")
                    {
                        txtSearch.Text = ReturnScalerById("select Party from Pcustomer where CustomerID=?", Convert.ToString(strTargetId));
                    }
                    else
                    {
                        txtSearch.Text = dr["outletName"].ToString();
                    }                    

                    Session["SelrarenNewPartyUserId"] = dr["UserId"].ToString();
                    // ToString of DBNull is empty, so only a record that already has a targetId
                    // hides btnAdd.
                    if (dr["targetid"].ToString() != "" && dr["targetid"].ToString() != null )
                    {
                        btnAdd.Visible = false;
                    }
                }
            }
        }
        catch (Exception exception)
        {
            exp.WriteToLog("SelrarenNewPartyLinking.aspx.cs : Page_Load()", exception.ToString());
        }
        finally
        {
            sqlConn.Close();
        }
    }

    /// <summary>
    /// Runs a one-parameter query over ODBC and returns the first column of the first row as text,
    /// or "" when there is no row or the value is NULL; each call opens and disposes its own
    /// connection.
    /// </summary>
    private string ReturnScalerById(string query, string id)
    {
        using (OdbcConnection odbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand odbcCmd = new OdbcCommand(query, odbcConn))
        {
            odbcCmd.Parameters.AddWithValue("@Id", id ?? string.Empty);
            odbcConn.Open();
            object result = odbcCmd.ExecuteScalar();
            return (result == null || result == DBNull.Value) ? "" : result.ToString();
        }
    }

    private void BindList()
    {
        try
        {
            sqlConn = new SqlConnection(connectionString);

            string strAllOutlet = Request["outletName"];
            // SOUNDEX compares phonetic codes, so Smith and Smyth both match. If any joined column
            // is NULL, the whole Party text is NULL under the default concatenation setting and
            // the item shows an empty label.
            string strQuery = "Select distinct pcustomer.CustomerId, pcustomer.party+','+pcustomer.AREA+','+pcustomer.BRANCH+','+pcustomer.LICENCETYPE+','"+
                               "+ pcustomer.LICENCENO + ',[ '+usermaster.Address+' ]' as Party "+
                               "from pcustomer,usermaster where customerid in(select customerid from customerdivisionsalesman where "+ 
                               " UserId = @UserId ) and usermaster.Id = @UserId and soundex(pcustomer.Party) = soundex(@outletName) ";
            sqlCmd = new SqlCommand(strQuery, sqlConn);
            sqlCmd.Parameters.AddWithValue("@UserId", Convert.ToString(Session["SelrarenNewPartyUserId"]));
            sqlCmd.Parameters.AddWithValue("@outletName", strAllOutlet ?? string.Empty);
            sqlConn.Open();
            SqlDataReader dr = sqlCmd.ExecuteReader();
            // Keeps only the first Party text read for each CustomerId.
            Dictionary<string, string> data = new Dictionary<string, string>();            //Duplicated Value handle done
            if (dr != null)
            {
                while (dr.Read())
                {
                    if (!data.ContainsKey(dr["CustomerId"].ToString()))
                    {
                        data.Add(dr["CustomerId"].ToString(), dr["Party"].ToString());
                    }
                }
                foreach (var item in data)
                {
                    rblOutletName.Items.Add(new ListItem(item.Value, item.Key));                    
                }
            }
        }
        catch (Exception exception)
        {
            exp.WriteToLog("SelrarenNewPartyLinking.aspx.cs :BindList()", exception.ToString());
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
            string strCustomerId = "";
            // A search text and a radio choice together count as two parties and are refused.
            // Since BindData prefills txtSearch, the user must clear it (btnReset) before choosing
            // a radio item.
            if (txtSearch.Text != "" && rblOutletName.SelectedIndex != -1)
            {
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Please select only single party!')", true);
                return;
            }
            if (rblOutletName.SelectedIndex == -1)
            {
                // With no radio choice, the id comes from the posted hidden field, read by its
                // UniqueID.
                strCustomerId = Request.Form[hfCustomerId.UniqueID];
            }
            else
            {
                strCustomerId = rblOutletName.SelectedValue;
            }
           
            sqlConn = new SqlConnection(connectionString);
            string strQuery = "UPDATE SelrarenNewParty set targetId = @targetId where partyid = @partyid";
            sqlCmd = new SqlCommand(strQuery, sqlConn);
            sqlCmd.Parameters.AddWithValue("@targetId", strCustomerId ?? string.Empty);
            sqlCmd.Parameters.AddWithValue("@partyid", hdfPartyid.Value ?? string.Empty);
            sqlConn.Open();
            sqlCmd.ExecuteNonQuery();
            // After saving, the script clicks btnGo in the opener window and closes this popup.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("CustomerDetails.aspx.cs:In btnUpdate_Click Function", Exp.ToString());
            errLbl.Text = "Error while SelrarenNewParty update the.";
        }
        finally
        {
            // Close is skipped only when both a search text and a radio choice exist, the case
            // that returned before sqlConn was created in this request.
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
        // Closes the popup and refreshes the opener without saving anything.
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
    }
}
