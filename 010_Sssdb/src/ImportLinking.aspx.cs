/*
 * Runs the post-import linking steps on demand from a button and reports the outcome in two
 * labels. The click handler reads a settings row to choose between bulk-insert and row-by-row
 * linking of distributors and items. It then links DN, IN and OT transactions through the same
 * FileImport object in that order and records customer history. Last, it runs a database procedure
 * if that procedure exists. Each step writes start and completion lines through Export.WriteToLog,
 * so the log shows how far a run got.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Runtime.InteropServices;

public partial class ImportLinking : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    string strImport = "";
    /// <summary>
    /// Stays false unless the settings row holds a value that parses as true.
    /// </summary>
    bool flagImportWithBulkInsert = false;
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Both session entries are rewritten on every load, postbacks included.
        Session["ErrorLocation"] = "ImportLinking.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "btnPostLink_Click";
    }

    protected void btnPostLink_Click(object sender, EventArgs e)
    {
        try
        {
            #region DMS_Linking
            // One ODBC connection is opened and closed twice in this handler: first for the
            // setting, then for the procedure check and call.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            lblMessage.Text = "";
            lblErrorMessage.Text = "";
            CLImport.FileImport objLink = new CLImport.FileImport();

            conn.Open();
            OdbcCommand cmd6 = new OdbcCommand("select name from settings where id='ImportWithBulkInsert'", conn);
            Object dr = cmd6.ExecuteScalar();
            if (dr != null && dr != System.DBNull.Value)
            {
                strImport = dr.ToString();
                // Boolean.Parse accepts only true or false, ignoring case and surrounding spaces.
                // Any other text throws, and the outer catch reports it before any linking has
                // run.
                flagImportWithBulkInsert = Boolean.Parse(strImport);
            }
            conn.Close();

            exp.WriteToLog("--------Import Linking from UI Start-------", System.DateTime.Now.ToString());
            // Bulk-insert linking runs for today's date when the setting is true; otherwise the
            // row-by-row linking runs instead.
            if (flagImportWithBulkInsert)
            {
            exp.WriteToLog("BulkInsert Linking Customer", System.DateTime.Now.ToString());
            objLink.getDistributorLinkBulkInsert(System.DateTime.Today);

            exp.WriteToLog("BulkInsert Linking Item", System.DateTime.Now.ToString());

            objLink.getItemLinkBulkInsert(System.DateTime.Today);                
            exp.WriteToLog("                ", "                ");
            }
            else
            {
            exp.WriteToLog("Linking Customer", System.DateTime.Now.ToString());
            objLink.getDistributorLink();

            exp.WriteToLog("Linking Item", System.DateTime.Now.ToString());
            objLink.getItemLink();
            }

            // These three calls differ only in the transaction type code. They run after
            // distributor and item linking, whichever mode was used.
            exp.WriteToLog("Start Linking DN (PURCHASE) ", System.DateTime.Now.ToString());
            objLink.LinkCustomer(ConfigurationManager.AppSettings["connectionstring"], "DN", "");
            exp.WriteToLog("Linking DN Completed", System.DateTime.Now.ToString());

            exp.WriteToLog("Start Linking IN (SALE) ", System.DateTime.Now.ToString());
            objLink.LinkCustomer(ConfigurationManager.AppSettings["connectionstring"], "IN", "");
            exp.WriteToLog("Linking IN Completed", System.DateTime.Now.ToString());

            exp.WriteToLog("Start Linking OT (ADJUSTMENT) ", System.DateTime.Now.ToString());
            objLink.LinkCustomer(ConfigurationManager.AppSettings["connectionstring"], "OT", "");
            exp.WriteToLog("Linking OT Completed", System.DateTime.Now.ToString());

            exp.WriteToLog("Start Maintaining Customer Log ", System.DateTime.Now.ToString());
            objLink.getCustomerHistoryLog();
            exp.WriteToLog("Completed Maintaining Customer Log ", System.DateTime.Now.ToString());

            exp.WriteToLog("--------Import Linking from UI End-------", System.DateTime.Now.ToString());


            string strquery = "";
            conn.Open();
            // sys.objects is queried so that the procedure runs only where it is defined. Types P
            // and PC cover SQL and CLR procedures.
            strquery = "SELECT count(*) FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[prUpdateCustomerItemHasTransactionFlag]') AND type in (N'P', N'PC')";
            OdbcCommand Qcmd = new OdbcCommand(strquery, conn);
            int dcount = Convert.ToInt32(Qcmd.ExecuteScalar());
            if (dcount > 0)
            {
                try
                {
                    strquery = "exec prUpdateCustomerItemHasTransactionFlag";
                    OdbcCommand cmd = new OdbcCommand(strquery, conn);
                    // A timeout of zero lets the procedure run with no time limit.
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    exp.WriteToLog("Completed Updating Has Transaction Flag ", System.DateTime.Now.ToString());
                }
                catch (Exception exc)
                {
                    // A failure of the procedure is only logged, so the page still reports
                    // completion.
                    exp.WriteToLog("WinAltaTec:StartProcess(),Error while executing prUpdateCustomerItemHasTransactionFlag procedure, Error:" + exc.Message, System.DateTime.Now.ToString());
                }
            }
            conn.Close();
            #endregion

            // Reached only if every linking step ran without throwing.
            lblMessage.Text = "Import Linking Completed";
        }
        catch (Exception err)
        {
            // Any exception from the steps above skips the remaining ones. Its message is shown,
            // and the end marker is still logged.
            lblErrorMessage.Text = err.Message;
            exp.WriteToLog("Import Linking from UI Error", err.Message);
            exp.WriteToLog("--------Import Linking from UI End-------", System.DateTime.Now.ToString());
        }
    }
    
}
