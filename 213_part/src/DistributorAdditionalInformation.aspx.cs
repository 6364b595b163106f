/*
 * Edits one distributor's client ID, warehouse ID, user ID and password in the
 * DistributorAdditionalInformation table from a pop-up window. The nID query-string value selects
 * the distributor. Page_Load fills the four text boxes on first load and keeps the stored password
 * in session as tempPass. The add button copies the entered values into session keys without
 * touching the database. The update button writes them to the table. Every button handler ends by
 * writing script that closes the window.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;

public partial class DistributorAdditionalInformation : System.Web.UI.Page
{
    string strConn, strSqlConn;
    string strLoginId, query, tempPass;
    GenClass genObj = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];
        OdbcConnection con = new OdbcConnection(strConn);
        OdbcCommand cm = new OdbcCommand();
        // The connection is opened on every request, postbacks included, and the finally block
        // closes it whether or not the select runs.
        con.Open();
        try
        {
        if (!IsPostBack)
        {
            // A missing nID is null, which still passes this test, and the parameter below then
            // binds an empty string as the DistributorId searched for.
            if (Request.QueryString["nID"] != "")
            {
                cm.Connection = con;
                Session["ErrorPosition"] = "Before SELECT Query";
                // ODBC binds parameters to the ? placeholders by position, not by the name passed
                // to AddWithValue, so the one parameter added here fills the one placeholder.
                cm.CommandText = "SELECT ClientID, WarehouseID, UserID, Password FROM DistributorAdditionalInformation WHERE DistributorId = ?";
                cm.Parameters.AddWithValue("@nID", Request.QueryString["nID"] ?? "");
                OdbcDataReader objRdr = cm.ExecuteReader();
                // Only the first matching row is read, and a NULL column leaves its text box as it
                // was.
                if (objRdr.Read())
                {
                    try
                    {
                        if (objRdr["ClientID"] != DBNull.Value)
                        {
                            txtClientId.Text = objRdr["ClientID"].ToString();
                        }
                        if (objRdr["WarehouseID"] != DBNull.Value)
                        {
                            txtWareHouseId.Text = objRdr["WarehouseID"].ToString();
                        }
                        if (objRdr["UserID"] != DBNull.Value)
                        {
                            txtLoginId.Text = objRdr["UserID"].ToString();
                        }
                        if (objRdr["Password"] != DBNull.Value)
                        {
                            txtPass.Text = objRdr["Password"].ToString();
                            // The stored password is kept in session so btnAdd_Click can reuse it
                            // when the password box comes back empty.
                            Session["tempPass"] = objRdr["Password"].ToString();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        }
        finally
        {
            con.Close();
        }
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        try
        {
            // Nothing is saved here; the four values only become session keys for whatever code
            // reads them next.
            Session["ClientId"] = txtClientId.Text;
            Session["WareHouseId"] = txtWareHouseId.Text;
            Session["LogID"] = txtLoginId.Text;
            if (txtPass.Text != "")
            {
                Session["Pass"] = txtPass.Text;
            }
            else
            {
                Session["Pass"] = (string)Session["tempPass"];
            }
        }
        catch (Exception ex)
        {
            errLabel.Text = ex.Message;
        }
        finally
        {
            // Being in finally, the close script is written whether or not an exception was
            // caught.
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
    }

    #region Cancel Button
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
    }
    #endregion Cancel Button
    #region Update Button
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            if (Request.QueryString["nID"] != "")
            {
                // The Password assignment is appended only when a new password was typed, so a
                // blank box leaves the stored one unchanged. Each value goes through EscapeSql
                // before being quoted.
                query = "update dbo.DistributorAdditionalInformation set ClientID = '" + EscapeSql(txtClientId.Text) + "', WarehouseId='" + EscapeSql(txtWareHouseId.Text) + "', UserID = '" + EscapeSql(txtLoginId.Text) + "'" + (txtPass.Text != "" ? ", Password='" + EscapeSql(txtPass.Text) + "'" : "") + " where DistributorId ='" + EscapeSql(Request.QueryString["nID"]) + "'";
                genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
        }
        catch (Exception ex)
        {
            errLabel.Text = ex.Message;
        }
        finally
        {
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
    }
    #endregion Update Button

    /// <summary>
    /// Doubles every single quote so the value can sit inside a single-quoted SQL literal, so it's
    /// becomes it''s. Null passes through as null, which concatenates as an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
