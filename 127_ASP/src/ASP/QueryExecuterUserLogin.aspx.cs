namespace ASP {
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Data.Odbc;
    using System.Data.SqlClient;
    using System.Web.Configuration;

    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class QueryExecuterUserLogin : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState {
        
        Clogin login= new Clogin();
        
        Export exp = new Export();
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// lblPeriod control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblPeriod;
        
        /// <summary>
        /// txtUserName control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox txtUserName;
        
        /// <summary>
        /// lblPeriod0 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblPeriod0;
        
        /// <summary>
        /// txtPassword control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        
        /// <summary>
        /// btnLoginTop control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btnLoginTop;
        
        /// <summary>
        /// lblMessage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblMessage;
        
        /// <summary>
        /// Form1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        #region Variables Declaration
        private string connectionString;        
  
        OdbcConnection OdbcConn;
        OdbcCommand OdbcCmd;

        string strConn, strUserId, strUserName, updateSql;
        string strLoginId, strLoginName;
       
        #endregion
        #region Page_load

        private void Page_Load(object sender, System.EventArgs e)
        {
            connectionString = ConfigurationManager.AppSettings["ConnectionString"];

            OdbcConn = new OdbcConnection(connectionString);


        }

        #endregion
        #region UI State Management Functions

        protected override void OnInit(EventArgs e)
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

        private void btnBack_Click(object sender, System.EventArgs e)
        {
            Response.Write("<script>window.alert('No Entries Found.')</script>");
        }

        protected void btnLoginTop_Click(object sender, EventArgs e)
        {
            string strDefaultHomeBranchId = "";
            string strDefaultHomeBranchName = "";
            string strUserType= "";
            bool flagIsDiffImport = false;

            if (txtUserName.Text.Trim() == "" || txtPassword.Text == "")
            {
                lblMessage.Text = "Please Enter User Name and Password";
                return;
            }
            if(login.CheckStatus(connectionString, txtUserName.Text, txtPassword.Text, ref strDefaultHomeBranchId, ref strDefaultHomeBranchName, ref flagIsDiffImport, ref strUserType))
            {
                Session["UserId"] = strDefaultHomeBranchId;
                Session["UserName"] = strDefaultHomeBranchName;
                Session["LoginId"] = strDefaultHomeBranchId;
                Session["LoginName"] = strDefaultHomeBranchName;
                int LoginType = int.Parse(strUserType);
                Session["LoginType"] = LoginType;
                OdbcConn.Open();
                OdbcCommand OdbcComm = new OdbcCommand("select type from usermaster where id = ?", OdbcConn);
                OdbcComm.Parameters.AddWithValue("@id", (string)Session["UserId"] ?? "");
                string strUserType1;
                strUserType1 = OdbcComm.ExecuteScalar().ToString();
                OdbcConn.Close();
                if (strUserType1 != "0")
                {
                    lblMessage.Font.Size = 12;
                    lblMessage.Text = "You Do not have access to this page.";
                    return;
                }
                
                Response.Redirect("QueryExecuterForSettings.aspx");
            }
            else
            {
                lblMessage.Text = "Invalid User Name Or Password";
            }
        }
    }
}
