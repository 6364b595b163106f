/*
 * Holds the SelsalixTemplate page's shared state and two helpers. Instance fields are rebuilt on
 * each request, static fields persist across requests, and three static properties store their
 * values in the current user's session. CreateHeader turns a template id into the comma-separated
 * list of its visible column names. It uses the class-level strQuery and logs any failure rather
 * than throwing.
 */
using ProductCL;
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Excel = Microsoft.Office.Interop.Excel;


public partial class SelsalixTemplate : System.Web.UI.Page
{
    private string UserId = string.Empty;

    private GenClass genClass = new GenClass();
    private DataSet ds = new DataSet();
    /// <summary>
    /// Static, so these tables, the connection, Msg and the counters below are single instances
    /// shared by every request and user in the application domain.
    /// </summary>
    private static DataTable dtIssue = new DataTable();
    private static DataTable dtAuditLog = new DataTable();
    private Export exp = new Export();
    private string userid = string.Empty;
    private string usertype = string.Empty;
    private string userarea = string.Empty;
    private string username = string.Empty;
    private string strManagerName = string.Empty;
    private string strUseAreaID = string.Empty;
    private string strText = "";
    private string strCityLevel = string.Empty;
    protected string strOPenTab = "";
    protected string strCheckList = "";
    private static OdbcConnection odbcconn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    private static string Msg = string.Empty;
    /// <summary>
    /// These properties keep one value per user session; a key never set reads as null.
    /// </summary>
    private static string strTemplateMasterID { get { return (string)HttpContext.Current.Session["strTemplateMasterID"]; } set { HttpContext.Current.Session["strTemplateMasterID"] = value; } }
    private static string strTemplateId { get { return (string)HttpContext.Current.Session["strTemplateId"]; } set { HttpContext.Current.Session["strTemplateId"] = value; } }
    private static string strPostedtableName { get { return (string)HttpContext.Current.Session["strPostedtableName"]; } set { HttpContext.Current.Session["strPostedtableName"] = value; } }
    private static int intDetailsRowCount = 0;
    private static int intDetailsCount = 0;
    private static int intSchemeSlabs = 0;

    private static DataTable CloneTable(System.Data.DataTable originalTable)
    {
        // Clone copies the columns and constraints but no rows, so the returned table is always
        // empty.
        DataTable clonedtable = originalTable.Clone();
        return clonedtable;
    }

    private static string CreateHeader(string TemplateId)
    {

        Export exp = new Export();
        string tableColNames = string.Empty;

        try

        {

            GenClass genClass = new GenClass();

            long templateMasterId;
            // A non-numeric id skips the query, and the method returns an empty string.
            if (long.TryParse(TemplateId, out templateMasterId))
            {
                // FOR XML PATH joins the visible columns in Sequence order, each followed by a
                // comma, for example "Code,Name,"; SUBSTRING truncates long lists.
                strQuery = "select SUBSTRING((SELECT columnname + ',' from SelsalixTemplateDetails where TemplateMasterId = " + templateMasterId + "  and Visible=1 order by Sequence FOR XML PATH('')),0,4000)";

                tableColNames = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }

            if (tableColNames != "")
            {
                // Drops the trailing comma, so "Code,Name," becomes "Code,Name".
                tableColNames = tableColNames.Substring(0, tableColNames.Length - 1);

            }

        }

        catch (Exception e)

        {
            int contactNumber;
            // On failure the error is logged and whatever tableColNames holds is returned.
            int.TryParse(e.StackTrace.Substring(e.StackTrace.LastIndexOf(' ')), out contactNumber);
            exp.WriteToLog("SelsalixTemplate page, CreateHeader", e.Message + " Line Number " + contactNumber);
        }
        return tableColNames;

    }
    
}
