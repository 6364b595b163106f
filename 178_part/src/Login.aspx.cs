using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.Odbc;

	
public class Login : System.Web.UI.Page
{

    string connectionString;
	protected System.Web.UI.WebControls.TextBox txtUserId;
	protected System.Web.UI.WebControls.TextBox txtPassword;
	protected System.Web.UI.WebControls.Button btLogin;
	protected System.Web.UI.WebControls.Button btClear;
	protected System.Web.UI.WebControls.Label lblMessage;
	protected System.Web.UI.WebControls.LinkButton lnkForgotPassword;
	protected System.Web.UI.HtmlControls.HtmlForm Form1;

	Clogin login = new Clogin();     
	OdbcCommand cmd = new OdbcCommand();
    OdbcConnection conn;
	string updateSql="";
    Export exp = new Export();

	private void Page_Load(object sender, System.EventArgs e)
	{
		connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
		lblMessage.Text="";
		// Runs on every request, postbacks included, so the identity stays empty until a
		// successful login sets it again.
		Session["UserId"] = null;  
		Session["UserName"] = null; 
		Response.Buffer = true;
		// Dates the page in the past so the browser fetches the login page again instead of
		// showing a cached copy.
		Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
		Response.Expires = 0;			
		Response.CacheControl = "no-cache";
	}

	#region Web Form Designer generated code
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
	private void InitializeComponent(){
		this.btLogin.Click += new System.EventHandler(this.btLogin_Click);
		this.btClear.Click += new System.EventHandler(this.btClear_Click);
		this.lnkForgotPassword.Click += new System.EventHandler(this.lnkForgotPassword_Click);
		this.Load += new System.EventHandler(this.Page_Load);
	}
	#endregion


	private void btLogin_Click(object sender, System.EventArgs e)
	{
		// Drops any values left from an earlier session before the new login sets its own.
		Session.Clear();
        Session["ErrorLocation"] = "Error in Login.aspx.cs :btLogin_Click()";
		Session["ErrorPosition"] = "Before Update()";
        string sUser = null, sName = null, sSharedPath = null;
        bool bLoginStatus = false;
        try
        {
            if (login.CheckStatus(connectionString, txtUserId.Text, txtPassword.Text, out sUser, out sName, out bLoginStatus, out sSharedPath))
           {
                Session["UserId"] = sUser; 
                Session["UserName"] =sName; 
			    Session["LoginId"] = sUser; 
                Session["LoginName"] = sName;
                // Int32.Parse throws on a null or non-numeric value, and only OdbcException is
                // caught below.
                int iMenu = Int32.Parse(sSharedPath);
                Session["LoginType"] = iMenu;  // the user's type, which the screens read (as the other log-in pages set it)

                if (iMenu == 1)
                {
                    // Response.Redirect(string) ends the response, so for menu value 1 the
                    // LoginStatus update and the Welcome redirect below never run.
                    Response.Redirect("UserCombo.aspx");
                }

				// ODBC binds ? placeholders by position, so the parameters must be added Id first,
				// then Name; their names are ignored.
				updateSql = "Update UserMaster set LoginStatus='true' where Id=? and Name=?"; 
				Session["ErrorPosition"] = "After Update()";
				conn = new OdbcConnection(connectionString);
				conn.Open();
                cmd = new OdbcCommand(updateSql, conn);
                cmd.Parameters.AddWithValue("@Id", sUser ?? "");
                cmd.Parameters.AddWithValue("@Name", sName ?? "");
                int i; i = cmd.ExecuteNonQuery();
                // A setting's value, as the pages read it ("" when there is no row).
                string Setting(string id)
                {
                    OdbcCommand settingCmd = new OdbcCommand("select name from settings where id=?", conn);
                    settingCmd.Parameters.AddWithValue("@id", id);
                    return Convert.ToString(settingCmd.ExecuteScalar());
                }
                // The session values that the master screens' saves and the audit log read: the
                // differential import setting (as the import pages read it) and the user's address.
                string diffImport = Setting("IsDifferentialImport");
                Session["flagIsDiffImport"] = diffImport != "" && bool.Parse(diffImport);
                Session["IPAddress"] = Request.UserHostAddress;
                // Whether the export pages write their sheets through the Excel object, and the extension
                // they give their files (the settings that other pages read themselves).
                Session["IsExcel"] = Setting("USEEXCELOBJECT");
                Session["ExcelFileExtension"] = Setting("FileExtension");
                // The folder that 272's Availability Analysis writes its Excel export into and then opens by the file's
                // name: the site's own.
                Session["EXCELPATH"] = Request.PhysicalApplicationPath;
                // The values the screens read that UserCombo (the user's area), the division choice
                // ("": all divisions) and the master page (the item classification criterion) set.
                OdbcCommand areaCmd = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
                areaCmd.Parameters.AddWithValue("@id", sUser ?? "");
                Session["UserAreaID"] = Convert.ToString(areaCmd.ExecuteScalar());
                // The user's mail and password (as UserMaster keeps it: its MD5 text), which the claims service's screen
                // (189's ProClaimz Reports) logs the user in to the claims service with (the single sign-on user that
                // ControlAccessRights creates there from UserMaster).
                OdbcCommand mailCmd = new OdbcCommand("select EmailId from UserMaster where id=?", conn);
                mailCmd.Parameters.AddWithValue("@id", sUser ?? "");
                Session["LoginEmailId"] = Convert.ToString(mailCmd.ExecuteScalar());
                Session["Password"] = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(txtPassword.Text);
                Session["SelDevision"] = "";
                Session["ItemClassificationCriteria"] = "";
 
			    conn.Close();

                string sDest = "Welcome.aspx";
                Response.Redirect(sDest);
            }
            else
            {
                lblMessage.Text = " Invalid User Name,Password OR User is already logged in";
            }
            
            // Reached only when CheckStatus fails, because both success paths redirect and end the
            // response first.
            Session["LoginId"] = sUser;
            Session["LoginName"] = sName;
        }
        catch (OdbcException eX)
        {
            exp.WriteToLog(" Login.aspx.cs :btLogin_Click()", eX.ToString());
        }
	}

	private void btClear_Click(object sender, EventArgs e)
	{
		txtUserId.Text="";
		txtPassword.Text="";
		lblMessage.Text="";
	}

	// ForgotPassword.aspx resets the password of the login typed here (TempUserID), for a visitor who is not
	// logged in (LoginId empty, as after a failed log in, so that its access check runs).
	private void lnkForgotPassword_Click(object sender, EventArgs e)
	{
		Session["LoginId"] = "";
		Session["TempUserID"] = txtUserId.Text;
		Response.Redirect("ForgotPassword.aspx");
	}
}
