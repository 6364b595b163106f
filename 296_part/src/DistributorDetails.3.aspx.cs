/*
 * Holds the per-instance state of the DistributorDetails page: helper and data-access objects,
 * message and audit strings, and a connection string read from configuration, all created whenever
 * a page instance is constructed.
 */
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;
using Newtonsoft.Json;
using CLArchive;
using System.Web.Script.Serialization;

public partial class DistributorDetails : System.Web.UI.Page
{
    GenClass dmGen = new GenClass(); 
    DistributorClass dmDistributor = new DistributorClass();

    System.Data.Odbc.OdbcCommand cm = new System.Data.Odbc.OdbcCommand();
    Export exp = new Export();
    private string msg = "";
    string MailMessage = "";
    

    AreaTree areaObj = new AreaTree();

    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    DataTable dtMasterInfo = new DataTable();
    
    string USERid = "";

    string pageName = string.Empty;
    string MailMsg = string.Empty;
    

    string emailID = string.Empty;

    CLImport.TestMailImport tmi = new CLImport.TestMailImport();

    string constr = "";
    /// <summary>
    /// Read from the ConnectionString app setting when the page instance is created; it is null if
    /// that key is missing.
    /// </summary>
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    PasswordPolicyCL.PasswordPolicyRepository ppRepository = new PasswordPolicyCL.PasswordPolicyRepository();
    string strApplyPasswordPolicy = "";

    /// <summary>
    /// Being static, this value is shared by every instance of the page in the application domain
    /// rather than held per request.
    /// </summary>
    private static string uid = "";

}
