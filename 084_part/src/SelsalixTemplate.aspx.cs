/*
 * Code-behind for a template page. On every load it builds a SQL connection, clears two session
 * values, reads the master and template ids from the query string, and takes the login id from the
 * session unless credentials come in the query string. On the first request it fills the template
 * dropdown with visible templates. When a template id is given, it looks up that template's posted
 * table name, selects the template, runs the selection handler and hides the picker.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Globalization;

public partial class SelsalixTemplate : System.Web.UI.Page
{
    private string strLoginId;
    private SqlDataAdapter sqlDAdapter;
    private DataSet dSet;
    private SqlConnection sqlConn;
    private static OdbcDataAdapter da;
    static String strAuditLogNewValue;
    static String strMasterId;
    static String strDetailsValue;
    static string strSelectedMasterName;
    static string strSlabValues;
    static string strSlabMasterId;
    static string strQuery;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The connection is only created here, not opened.
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);

        Session["UType"] = null;
        Session["USession"] = null;

        strTemplateMasterID = Convert.ToString(Request.QueryString["MasterID"]);
        strTemplateId = Convert.ToString(Request.QueryString["TemplateId"]);

        // Both keys must be present; with only one, the login id comes from the session.
        if (Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("userid"))
        {
            IsAuthorizedUser();
        }
        else
        {
            // This is null when the session holds no LoginId.
            strLoginId = (string)(Session["LoginId"]);
        }

        if (!IsPostBack)
        {
            try
            {
                this.ddlTemplate.DataSource = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select Distinct Id as ID,TemplateName as Name from SelsalixTemplateMaster where Visible=1 order by TemplateName ASC ");
                this.ddlTemplate.DataTextField = "Name";
                this.ddlTemplate.DataValueField = "ID";
                this.ddlTemplate.DataBind();
                // Inserted after DataBind so binding does not remove it; value "0" stands for no
                // choice.
                ddlTemplate.Items.Insert(0, new ListItem("Select Template", "0"));

                if (!String.IsNullOrEmpty(strTemplateId))
                {
                    int templateIdValue;
                    // Only a parsed integer is put into the query text. For example, "12" passes,
                    // while "12a" throws and is logged below.
                    if (!int.TryParse(strTemplateId, out templateIdValue))
                        throw new FormatException("Invalid template id");

                    strPostedtableName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select PostedTablename from SelsalixTemplateMaster where id=" + templateIdValue.ToString(CultureInfo.InvariantCulture) + " ");
                    ddlTemplate.SelectedValue = strTemplateId;
                    // Setting SelectedValue in code does not raise the change event, so the
                    // handler is called directly.
                    ddlTemplate_SelectedIndexChanged(sender, e);

                    lblTemplate.Style.Add("display", "none");
                    ddlTemplate.Style.Add("display", "none");
                }
            }
            catch (Exception Ex)
            {

                // Any failure in binding or lookup is logged with its message only, and the page
                // still renders.
                exp.WriteToLog("Page_Load()", "Bind Combo Template " + Convert.ToString(Ex.Message));
            }
        }




    }

}
