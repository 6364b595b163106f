/*
 * Lets a signed-in user pick an item type, or All, before continuing. The choice is stored in
 * session, the user's LoginStatus in UserMaster is set to true if it was not already, and the
 * browser goes to NewWelcomeFavourite.aspx. Cancel sets LoginStatus to false and returns to
 * UserLogin.aspx. Each handler opens its own ODBC connection from the ConnectionString app setting
 * and closes it in finally, updating Session["ErrorPosition"] as a progress marker.
 */
using System;
using System.Configuration;
using System.Data; 
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;

public partial class DivisionSelection : System.Web.UI.Page
{

    private GenClass ItemList = new GenClass();
    private OdbcCommand cmd = new OdbcCommand();
    private OdbcConnection conn = new OdbcConnection();
    private Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    private string selectedDivision;
    private string strLoginId;
    private string strLoginName;
    private string updateSql;
    private string fetchSql;
    private OdbcDataReader rdr;

    protected void Page_Load(object sender, EventArgs e)
    {
        btnLogin.Focus();
        // These are reread on every request because fields do not survive postbacks. Only
        // btnCancel_Click uses them; btnLogin_Click reads UserId and UserName instead.
        strLoginId = (string)Session["LoginId"];
        strLoginName = (string)Session["LoginName"];
        if (!IsPostBack)
        {
            ddlItemType.DataSource = ItemList.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='ITEMTYPE' ORDER BY Name");
            ddlItemType.DataTextField = "Name";
            ddlItemType.DataValueField = "id";
            ddlItemType.DataBind();
            Session["ErrorPosition"] = "After binding ddlItemType";

            // Inserted after DataBind so binding does not wipe it. At index 0 it is the default
            // selection, and its value is the text "All".
            ddlItemType.Items.Insert(0, "All");
           
        }

    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
       

        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            
            // Matching is on the text, so All is stored in session as an empty string rather than
            // an id.
            if (ddlItemType.SelectedItem.Text == "All")
            {
                selectedDivision = "";
            }
            else
            {
                selectedDivision = ddlItemType.SelectedItem.Value;
            }

            Session["SelDevision"] = selectedDivision;
            // ODBC parameters are positional, so the AddWithValue calls below must stay in the
            // order of the ? marks; their names are not used for matching.
            fetchSql = "select loginstatus from UserMaster where id=? and name=?";
            conn.Open();
            Session["ErrorPosition"] = "Before ExecuteReader For LoginStatus Table";
            cmd = new OdbcCommand(fetchSql, conn);
            cmd.Parameters.AddWithValue("@id", (string)Session["UserId"] ?? "");
            cmd.Parameters.AddWithValue("@name", (string)Session["UserName"] ?? "");
            // The scalar's text must parse as a boolean, such as "True". If no row matches,
            // ExecuteScalar returns null and ToString throws; the catch logs this and no redirect
            // happens.
            bool userstatus = Convert.ToBoolean(cmd.ExecuteScalar().ToString());
            if (!userstatus)
            {

                // Only rows whose type is not '1' are updated. Either way the redirect below
                // follows.
                updateSql = "Update UserMaster set LoginStatus='true' where Id=? and Name=? and type <> '1'";
                conn.Close();
                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                cmd = new OdbcCommand(updateSql, conn);
                cmd.Parameters.AddWithValue("@Id", (string)Session["UserId"] ?? "");
                cmd.Parameters.AddWithValue("@Name", (string)Session["UserName"] ?? "");
                cmd.ExecuteNonQuery();
            }
            
                string redirectPath = "NewWelcomeFavourite.aspx";
                // Redirect ends the request by throwing ThreadAbortException, which the catch
                // below recognises and does not log.
                Response.Redirect(redirectPath);
        }
        catch (Exception ex)
        {
            if (!(ex is System.Threading.ThreadAbortException))
                exp.WriteToLog("DivisionSelection ASPX.CS, btnLogin_Click Event", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            
            Session["ErrorLocation"] = "UserCombo ASPX.CS, btnCancel_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            updateSql = "Update UserMaster set LoginStatus='false' where Id=? and Name=?";
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@Id", strLoginId ?? "");
            cmd.Parameters.AddWithValue("@Name", strLoginName ?? "");
            cmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
            string redirectPath = "UserLogin.aspx";
            // Only OdbcException is caught, so the ThreadAbortException from Redirect passes on
            // after finally closes the connection.
            Response.Redirect(redirectPath);
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("UserCombo ASPX.CS, btnCancel_Click Event", err.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}
