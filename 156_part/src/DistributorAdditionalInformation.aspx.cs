/*
 * Edits the extra account details kept for one distributor, chosen by the nID query string. On the
 * first request, Page_Load reads ClientID, WarehouseID, UserID and Password for that distributor
 * into the four text boxes. It also keeps the stored password in session as tempPass. Add copies
 * the box values into session keys and closes the popup without touching the database. Update
 * builds an UPDATE statement and runs it through GenClass. Both close the window from a finally
 * block, so it closes even after an error.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class DistributorAdditionalInformation : System.Web.UI.Page
{
    /// <summary>
    /// Runs the UPDATE text that btnUpdate_Click builds against the ConnectionString setting.
    /// </summary>
    private GenClass genObj = new GenClass();
    string strConn;
    string strSqlConn;
    string strLoginId;

    string query;
    string tempPass;

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];

        OdbcConnection myConnection = new OdbcConnection(strConn);
        OdbcCommand myCommand = new OdbcCommand();

        // The connection is opened on every request, postbacks included, and the finally block
        // closes it whatever happens in between.
        myConnection.Open();
        try
        {
        // The boxes are filled only on the first request, so on a postback they keep what the user
        // typed, which Add and Update then read.
        if (IsPostBack == false)
        {
            string vendor = Request.QueryString["nID"];
            if (Request.QueryString["nID"] != "")
            {
                myCommand.Connection = myConnection;
                Session["ErrorPosition"] = "Before SELECT Query";
                myCommand.CommandText = "SELECT ClientID, WarehouseID, UserID, Password FROM DistributorAdditionalInformation WHERE DistributorId =?";
                // The ODBC provider binds each ? by position, so this single value fills the
                // single placeholder. A missing nID is sent as an empty string.
                myCommand.Parameters.AddWithValue("@DistributorId", Request.QueryString["nID"] ?? "");

                OdbcDataReader dtrExec;
                dtrExec = myCommand.ExecuteReader();

                // Only the first matching row is read; with no row, all four boxes keep their
                // markup values.
                if (dtrExec.Read())
                {

                    try
                    {
                        // Each column is checked for DBNull on its own, so a null column leaves
                        // only its own box untouched.
                        if (dtrExec["ClientID"] != System.DBNull.Value)
                        {
                            txtClientId.Text = dtrExec["ClientID"].ToString();

                        }
                        if (dtrExec["WarehouseID"] != System.DBNull.Value)
                        {
                            txtWareHouseId.Text = dtrExec["WarehouseID"].ToString();

                        }
                        
                        if (dtrExec["UserID"] != System.DBNull.Value)
                        {
                            txtLoginId.Text = dtrExec["UserID"].ToString();
                                                
                        }
                        if (dtrExec["Password"] != System.DBNull.Value)
                        {
                            txtPass.Text = dtrExec["Password"].ToString();
                            // The stored password is kept in session so that Add can fall back to
                            // it when the password box is posted back empty.
                            Session["tempPass"] = dtrExec["Password"].ToString();
                        }
                    }
                    catch (Exception sk)
                    {


                    }
                }

            }

        }
        }
        finally
        {
            myConnection.Close();
        }
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ClientId"] = txtClientId.Text;
            Session["WareHouseId"] = txtWareHouseId.Text;
            Session["LogID"] = txtLoginId.Text;
            if (txtPass.Text != "")
            {
                Session["Pass"] = txtPass.Text;
            }
            else
            {
                // Example: a password was read on load and the box is left blank, so Session Pass
                // gets the tempPass value instead of an empty string.
                Session["Pass"] = (string)Session["tempPass"];
            }
        }
        catch (Exception Je)
        {
            errLabel.Text = Je.Message;
        }
        finally
        {              
            // The closing script is written in finally, so the popup closes even after an
            // exception has been caught and its message put in errLabel.
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
    }


    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {


            if (Request.QueryString["nID"] != "")
            {
                // Single quotes are doubled in every value so that each stays inside its quoted
                // SQL literal. The Password assignment is appended only when the box is not empty,
                // so a blank box leaves the stored password as it is. For example, with an empty
                // box the statement sets just ClientID, WarehouseId and UserID for that
                // DistributorId.
                query = "update dbo.DistributorAdditionalInformation set ClientID = '"
                    + txtClientId.Text.Replace("'", "''") + "', WarehouseId='" + txtWareHouseId.Text.Replace("'", "''") + "', UserID = '" + txtLoginId.Text.Replace("'", "''") + "'"
                    + (txtPass.Text != "" ? ", Password='" + txtPass.Text.Replace("'", "''") + "'" : "") + " where DistributorId ='" + (Request.QueryString["nID"] ?? "").Replace("'", "''") + "'";

                genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
        }
        catch (Exception Je)
        {
            errLabel.Text = Je.Message;
        }
        finally
        {
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }

    }
}
