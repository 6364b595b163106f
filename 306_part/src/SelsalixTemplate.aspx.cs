/*
 * Code-behind for a page whose static fields are shared by every request and user, while its other
 * fields are per request. CreateHeader turns a template ID into a comma-separated list of its
 * visible column names, ordered by Sequence, by running one scalar query and trimming the trailing
 * comma. Errors are logged and the text obtained so far is returned. CloneTable copies a table's
 * schema without its rows.
 */
#region Namespace References
using System;
using AjaxControlToolkit;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.Odbc;
using System.Timers;
using System.Web.Script.Services;
using System.Web.Services;
using System.Web;
using System.Web.Security;


#endregion
public partial class SelsalixTemplate : System.Web.UI.Page
{
    #region Variables
    GenClass genClass = new GenClass();
    DataSet ds = new DataSet();
    Export exp = new Export();



    /// <summary>
    /// Static, so one instance is shared across all page requests.
    /// </summary>
    static DataTable dtIssue = new DataTable();
    static DataTable dtAuditLog = new DataTable();
    string UserId = string.Empty;
    static OdbcConnection odbcconn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    static string strQuery;
    string userid= string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;

    string strManagerName = string.Empty;
    string strUseAreaID = string.Empty;

    static string Msg = string.Empty;

    static string strTemplateMasterID = "";
    static string strTemplateId = "";
    static string strPostedtableName = "";

    static int intDetailsRowCount = 0;
    static int intDetailsCount = 0;
    static int intSchemeSlabs = 0;

    protected string strOPenTab = "";
    protected string strCheckList = "";

    string strText = "";
    
    string strCityLevel = string.Empty;

    #endregion


    #region Methods

    static DataTable CloneTable(DataTable originalTable)
    {
        // Clone copies columns and constraints but no rows.
        DataTable proTable = originalTable.Clone();
        return proTable;
    }

    static String CreateHeader(String TemplateId)
    {
        Export exp = new Export();
        String strText = string.Empty;
        try
        {
            GenClass objGenClass = new GenClass();

            int intTemplateId;
            // A non-numeric ID returns an empty string, and only a parsed integer is placed into
            // the query text.
            if (!int.TryParse(TemplateId, out intTemplateId))
            {
                return strText;
            }

            // FOR XML PATH('') joins each name with a trailing comma, giving text like "A,B,", and
            // SUBSTRING caps its length.
            strQuery = "select SUBSTRING((SELECT columnname + ',' from SelsalixTemplateDetails where TemplateMasterId = " + intTemplateId + "  and Visible=1 order by Sequence FOR XML PATH('')),0,4000)";

            strText = objGenClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            if (strText != "")
            {
                // Drops the final comma, so "A,B," becomes "A,B".
                strText = strText.Substring(0, strText.Length - 1);
            }
        }
        catch (Exception ex)
        {
            int intLineNo;
            // Reads the text after the last space in the stack trace as the line number, and
            // leaves it at 0 if that text isn't numeric.
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out intLineNo);
            exp.WriteToLog("SelsalixTemplate page, CreateHeader", ex.Message + " Line Number " + intLineNo);
        }
        return strText;
    }
    #endregion
}
