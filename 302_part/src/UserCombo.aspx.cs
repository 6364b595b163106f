/*
 * Lets a logged-in user pick a user from their mapped areas and continue as that user, and shows
 * that user's LoginStatus flag from UserMaster in a checkbox. Page_Load reads the current login's
 * area and, on first load, fills the user list, selects the login's own entry and reads its flag.
 * Choosing another user re-reads the flag, and changing the checkbox sets the selected user's flag
 * to false. Login marks the chosen user true, rewrites the session identity and redirects; Cancel
 * marks the current login false and returns to UserLogin.aspx. Session keys ErrorLocation and
 * ErrorPosition record progress, and ODBC errors are logged.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class UserCombo : System.Web.UI.Page
{
    //Variable Declaration
    string selectedItem = "";
    /// <summary>
    /// Page fields last only one request, so selectedItem and selectedId are refilled from ddlUser
    /// in each handler that needs them.
    /// </summary>
    string selectedId = "";
    string selectedDivision = "";
    
    string content;
    OdbcCommand cmd = new OdbcCommand();
    string updateSql;
    GenClass cmGen = new GenClass();

    string strLoginId;
    string strLoginName;
    string fetchSql;


    /// <summary>
    /// Each handler that uses it replaces it with a fresh connection; Page_Load uses its own local
    /// connection instead.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    string strAreaId;
    OdbcDataReader rdr;
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    GenClass ItemList = new GenClass();

    private void Page_Load(object sender, EventArgs e)
    {
        btnLogin.Focus();

        // Reset on every request. ddlUser_SelectedIndexChanged only ever sets the box to true, so
        // this line is what leaves it unchecked for users whose flag is false.
        LoginStatus.Checked = false;

        strLoginId = (string)Session["LoginId"];
        strLoginName = (string)Session["LoginName"];


        try
        {
            //General Info used for Error Display Screen
            Session["ErrorLocation"] = "UserCombo ASPX.CS, Page_Load Event";
            Session["ErrorPosition"] = "Before OdbcConnection";

            OdbcConnection connAreaId = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            connAreaId.Open();

            OdbcCommand cmdAreaId = new OdbcCommand("select AreaId from UserMaster where id=?", connAreaId);
            cmdAreaId.Parameters.AddWithValue("@id", strLoginId ?? "");
            // ExecuteScalar gives null when no row matches, and the cast then leaves strAreaId
            // null.
            strAreaId = (string)cmdAreaId.ExecuteScalar();
            connAreaId.Close();

            Session["ErrorPosition"] = "After OdbcConnection";

            if (!this.Page.IsPostBack)
            {
                /// Added on 13/10/2017 to sort the user to choose from user area mapping  
                string adminSql = "select UserId as Id,Name from PUSER,(select areaid as aid from areaparentlist,(select userareaid from UserAreaMapping where UserId = ?) as a where areaparentid like '%' + a.UserAreaId + '%' ) AS usermultiarea where PUSER.AREAID = usermultiarea.aid  ORDER BY NAME"; 

                               
                // Lists PUSER users whose area appears in areaparentlist under any parent list
                // that contains one of the login's mapped UserAreaId values as a substring (LIKE
                // '%' + id + '%'). The single ? is the login id, and a CommandTimeout of 0 lets
                // the query run without a time limit.
                OdbcDataAdapter dasql = new OdbcDataAdapter(adminSql, connAreaId);
                DataSet dstbl = new DataSet();
                dasql.SelectCommand.CommandTimeout = 0;
                dasql.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                // connAreaId was closed above, so Fill opens it for the query and closes it again
                // afterwards.
                dasql.Fill(dstbl, "USERMASTER");

                Session["ErrorPosition"] = "After Filling DataSet For UserMaster";

                connAreaId.Close();

                ddlUser.DataSource = dstbl;
                ddlUser.DataTextField = "Name";
                ddlUser.DataValueField = "Id";
                ddlUser.DataBind();

                // Preselects the login's own entry, so the flag below is read for that user.
                ddlUser.SelectedValue = strLoginId;


                selectedItem = ddlUser.SelectedItem.ToString();
                selectedId = ddlUser.SelectedValue.ToString();

                fetchSql = "select loginstatus from UserMaster where id=? and name=?";

                connAreaId.Open();

                Session["ErrorPosition"] = "Before ExecuteReader For LoginStatus Table";

                cmd = new OdbcCommand(fetchSql, connAreaId);
                cmd.Parameters.AddWithValue("@id", strLoginId ?? "");
                cmd.Parameters.AddWithValue("@name", strLoginName ?? "");

                rdr = cmd.ExecuteReader();
                // Read's result is not checked. With no matching row, the indexer below throws
                // InvalidOperationException, which the OdbcException catch does not handle.
                rdr.Read();

                Session["ErrorPosition"] = "After ExecuteReader For LoginStatus Table";

                string stat = rdr["loginstatus"].ToString();
                rdr.Close();
                connAreaId.Close();

                // Boolean.Parse accepts only True or False text, in any case and with surrounding
                // spaces. Anything else, such as 1 or 0, throws FormatException.
                bool ls = Boolean.Parse(stat);

                if (ls == true)
                {
                    LoginStatus.Checked = true;
                }

                //Settings for UserCombo.aspx's Default DropDownList
                ddlUser.Visible = true;
                Label1.Visible = true;
            }
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("UserCombo ASPX.CS, Page_Load Event", odbcex.ToString());
        }

    }

    override protected void OnInit(EventArgs e)
    {
        // Handlers are attached before base.OnInit. Page_Load reaches the Load event only through
        // this wiring.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.ddlUser.SelectedIndexChanged += new System.EventHandler(this.ddlUser_SelectedIndexChanged);
        this.LoginStatus.CheckedChanged += new System.EventHandler(this.LoginStatus_CheckedChanged);
        this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        //Process: if Cancel is selected, means that no new UserName login is made.
        //Therefore if the same UserName recently logged in, I should update back the
        //LoginStatus to false and allow logon again. 

        try
        {
            //General Info used for Error Display Screen
            Session["ErrorLocation"] = "UserCombo ASPX.CS, btnCancel_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";


            //Set the UserMaster Table's LoginStatus to false (0)
            updateSql = "Update UserMaster set LoginStatus='false' where Id=? and Name=?";

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@Id", strLoginId ?? "");
            cmd.Parameters.AddWithValue("@Name", strLoginName ?? "");
            cmd.ExecuteNonQuery();

            Session["ErrorPosition"] = "After ExecuteNonQuery";


            //Sent the page back to UserLogin.aspx
            string redirectPage = "UserLogin.aspx";
            // A one-argument Response.Redirect ends the response by throwing ThreadAbortException,
            // which is not caught by the OdbcException handler; the finally block still closes
            // conn.
            Response.Redirect(redirectPage);
            //End of btnCancel_Click Function
        }
        catch (OdbcException odbcex2)
        {
            exp.WriteToLog("UserCombo ASPX.CS, btnCancel_Click Event", odbcex2.ToString());

        }
        finally
        {
            conn.Close();
        }

    }
    private void btnLogin_Click(object sender, System.EventArgs e)
    {
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {

            // With the type <> '1' condition, users of type 1 keep their flag unchanged, but the
            // session switch below still happens for them.
            updateSql = "Update UserMaster set LoginStatus='true' where Id=? and Name=? and type <> '1'";

            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@Id", ddlUser.SelectedValue);
            cmd.Parameters.AddWithValue("@Name", Convert.ToString(ddlUser.SelectedItem));
            cmd.ExecuteNonQuery();

            selectedItem = ddlUser.SelectedItem.ToString();
            selectedId = ddlUser.SelectedValue.ToString();

            // Both the UserId/UserName and LoginId/LoginName session pairs now point at the
            // selected user, so later requests act as that user.
            Session["UserId"] = selectedId;
            Session["UserName"] = selectedItem;

            Session["LoginId"] = selectedId;
            Session["LoginName"] = selectedItem;

            OdbcCommand cmdAreaId = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            cmdAreaId.Parameters.AddWithValue("@id", selectedId);
            // Runs on the same connection, which is still open. A null AreaId result stores null
            // in UserAreaID.
            strAreaId = (string)cmdAreaId.ExecuteScalar();

            Session["UserAreaID"] = strAreaId;

            Response.Redirect("NewWelcomeFavourite.aspx");
        }
        catch (OdbcException odbcex3)
        {
            exp.WriteToLog("UserCombo ASPX.CS, btnLogin_Click Event", odbcex3.ToString());
        }
        finally
        {
            conn.Close();
        }
    }

    private void ddlUser_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            //General Info used for Error Display Screen
            Session["ErrorLocation"] = "UserCombo ASPX.CS, ddlUser_SelectedIndexChanged Event";
            Session["ErrorPosition"] = "Before OdbcConnection";

            // Values are read from the list again because page fields do not survive the postback.
            selectedItem = ddlUser.SelectedItem.ToString();
            selectedId = ddlUser.SelectedValue.ToString();

            fetchSql = "select loginstatus from UserMaster where id=? and name=?";

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(fetchSql, conn);
            cmd.Parameters.AddWithValue("@id", selectedId);
            cmd.Parameters.AddWithValue("@name", selectedItem);

            rdr = cmd.ExecuteReader();
            rdr.Read();

            Session["ErrorPosition"] = "After ExecuteReader";

            string stat = rdr["loginstatus"].ToString();

            bool ls = Boolean.Parse(stat);

            // Only sets the box to true; the false case relies on Page_Load having unchecked it
            // earlier in this request.
            if (ls == true)
            {
                LoginStatus.Checked = true;
            }
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("UserCombo ASPX.CS, ddlUser_SelectedIndexChanged Event", odbcex.ToString());
        }
        finally
        {
            // rdr is still null if the connection failed before ExecuteReader ran.
            if (rdr != null) rdr.Close();
            conn.Close();
        }

    }

    /// <summary>
    /// Raised by either checking or unchecking the box, and both cases write false to the selected
    /// user's flag.
    /// </summary>
    private void LoginStatus_CheckedChanged(object sender, System.EventArgs e)
    {
        try
        {
            //General Info used for Error Display Screen
            Session["ErrorLocation"] = "UserCombo ASPX.CS, LoginStatus_CheckedChanged Event";
            Session["ErrorPosition"] = "Before OdbcConnection";


            selectedItem = ddlUser.SelectedItem.ToString();
            selectedId = ddlUser.SelectedValue.ToString();

            updateSql = "Update UserMaster set LoginStatus='false' where Id=? and Name=?";

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@Id", selectedId);
            cmd.Parameters.AddWithValue("@Name", selectedItem);
            cmd.ExecuteNonQuery();

            Session["ErrorPosition"] = "After ExecuteNonQuery";

        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("UserCombo ASPX.CS, LoginStatus_CheckedChanged Event", odbcex.ToString());
        }
        finally
        {
            conn.Close();
        }

    }
}
