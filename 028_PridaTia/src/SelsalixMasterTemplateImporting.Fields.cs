/*
 * Declares the page's shared fields and three helpers for bulk SQL work over ODBC inside a
 * caller's transaction. AppendAuditEntry adds auditlog INSERT text to a StringBuilder.
 * ExecuteBatchSql later sends that text to the server, split into chunks when it is long.
 * ExecuteTempTableUpdate loads a DataTable into a scratch table so that one set-based statement
 * can use it. Both executors run every command on the connection and transaction passed in, so the
 * caller opens the connection and owns the commit or rollback.
 */
using ShoppingCartAPILibrary;
using System;
using System.Web.UI;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using CLLoginLogout;
using CLObjMst;
using CLObjTrn;
using CLObjFinishedProdSchedule;
using CLImportFinishedProdSchedule;
using CLSpecificationModule;
using CLImport;
using System.Web.UI.WebControls;
using OfficeOpenXml;
using Excel = Microsoft.Office.Interop.Excel;
using EBizClasses;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Web.UI.HtmlControls;
using System.Net.NetworkInformation;
using CLMachineSecurities;
using CLBarcodeWeight;
using System.Web.SessionState;
using CLObjReports;
using PdfSharp;
using PdfSharp.Pdf;
using System.Drawing.Printing;
using System.Xml.Serialization;
using Ionic.Zip;
using static CuttingOrder;
using static CLCutting.BasicFuntion;

namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region Common Declarations
        GenClass objGen = new GenClass();
        /// <summary>
        /// The connection string is read from configuration when the page object is constructed,
        /// once per request.
        /// </summary>
        OdbcConnection odbcconn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        /// <summary>
        /// Convert.ToBoolean returns false for a missing (null) setting and throws for text other
        /// than true or false.
        /// </summary>
        protected Boolean IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        string strQuery = string.Empty;
        Export exp = new Export();
        AreaTree areaObj = new AreaTree();
        OdbcDataAdapter GloballyDa = new OdbcDataAdapter();
        string valuesBeforeOperation = "";
        string valuesAfterOperation = "";
        string DirectoryName = "SelsalixTemplate//";
        protected DataTable dtCustomer = new DataTable();
        protected DataTable dtItem = new DataTable();
        protected DataTable dtSupplier = new DataTable();
        protected DataTable dtDBSR = new DataTable();
        protected DataTable dtDBSRMaster = new DataTable();
        protected DataTable dtSequence = new DataTable();
        DataTable dtIssue = new DataTable();
        protected DataSet dsImportData = new DataSet();
        protected DataSet dsCustomerImportData = new DataSet();
        protected DataSet dsItemImportData = new DataSet();
        protected DataSet dsSupplierImportData = new DataSet();
        protected DataSet dsDBSRImportData = new DataSet();
        protected DataSet dsDBSRMasterImportData = new DataSet();
        protected DataSet dsDistributorImportData = new DataSet();
        protected DataTable dtSelsalixAuditLogEntry = new DataTable();
        DataTable dtAuditLog = new DataTable();
        protected OdbcCommand command = new OdbcCommand();

        string strSlabMasterId = string.Empty;
        string strOldValue = string.Empty;
        string strNewLogEntry = string.Empty;
        string strOldLogEntry = string.Empty;
        OdbcCommand cm = new OdbcCommand();

        string msg = "", MailMessage = "";
        string strErrorMsg = string.Empty;
        DataTable dtCustomerData = new DataTable();
        private string strTableNames = string.Empty;
        #endregion
        TestMailImport tmi = new TestMailImport();

        /// <summary>
        /// The statement ends with a semicolon, so several calls can share one builder and run as
        /// one batch. Quotes in the session and user ids are doubled by hand. A null id appends
        /// nothing, which stores an empty string.
        /// </summary>
        private void AppendAuditEntry(StringBuilder sbAudit, string sessionId, string userId, string logEntry)
        {
            sbAudit.Append("INSERT INTO auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) VALUES('")
                .Append(sessionId == null ? null : sessionId.Replace("'", "''")).Append("','")
                .Append(userId == null ? null : userId.Replace("'", "''")).Append("','")
                .Append(SafeSql(logEntry)).Append("',CONVERT(VARCHAR,GETDATE(),120));");
        }

        /// <summary>
        /// CommandTimeout 0 removes the command time limit for each chunk. Every chunk runs in the
        /// same transaction, so if a later chunk fails, the caller's rollback also undoes the
        /// earlier chunks.
        /// </summary>
        private void ExecuteBatchSql(OdbcConnection conn, OdbcTransaction tran, StringBuilder sbBatch)
        {
            string sql = sbBatch.ToString();
            // Text at or under this length is sent in one command.
            const int chunkSize = 2_000_000;
            if (sql.Length <= chunkSize)
            {
                using (OdbcCommand cmd = new OdbcCommand(sql, conn, tran))
                {
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
            }
            else
            {
                // Each pass ends a chunk at the last unquoted semicolon in its window. For
                // example, with 5,000,000 characters and the last such semicolon at index
                // 1,999,950, the first chunk is 1,999,951 characters and the next pass starts at
                // 1,999,951.
                for (int i = 0; i < sql.Length;)
                {
                    int end = i + chunkSize;
                    if (end >= sql.Length)
                    {
                        end = sql.Length;
                    }
                    else
                    {
                        // Avoid breaking in the middle of a statement:
                        // end by semicolon if possible
                        int nextSemi = -1;
                        // Quote state restarts at each chunk start. A doubled quote toggles twice,
                        // so escaped quotes inside a value leave the state as it was.
                        bool inQuote = false;
                        for (int k = i; k <= end; k++)
                        {
                            if (sql[k] == '\'') inQuote = !inQuote;
                            else if (sql[k] == ';' && !inQuote && k > i) nextSemi = k;
                        }
                        // The search covers indices i+1 through end, so any hit is greater than i.
                        // With no ';' outside a quoted value in that range the chunk is cut at
                        // exactly chunkSize characters.
                        if (nextSemi > i)
                        {
                            end = nextSemi + 1; // include the semicolon
                        }
                    }

                    string chunk = sql.Substring(i, end - i);
                    // Whitespace-only chunks, such as trailing spaces or newlines, are skipped
                    // instead of being sent as empty commands.
                    if (string.IsNullOrWhiteSpace(chunk))
                    {
                        i = end;
                        continue;
                    }

                    using (OdbcCommand cmd = new OdbcCommand(chunk, conn, tran))
                    {
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }

                    i = end;
                }
            }
        }

        /// <summary>
        /// The steps must run in order: create, fill, run dmlStatement, drop. dmlStatement is
        /// expected to read from tempTableName. If any step throws, the later steps do not run, so
        /// the table is not dropped and the exception reaches the caller.
        /// </summary>
        private void ExecuteTempTableUpdate(OdbcConnection conn, OdbcTransaction tran, string tempTableName, string tempTableDef, DataTable sourceData, string[] columnNames, string dmlStatement)
        {
            string createSql = "CREATE TABLE " + tempTableName + " (" + tempTableDef + ")";
            using (OdbcCommand ddlCmd = new OdbcCommand(createSql, conn, tran))
            {
                ddlCmd.CommandTimeout = 0;
                ddlCmd.ExecuteNonQuery();
            }

            using (OdbcDataAdapter da = new OdbcDataAdapter())
            {
                StringBuilder sbCols = new StringBuilder("INSERT INTO " + tempTableName + " (");
                StringBuilder sbVals = new StringBuilder(" VALUES (");
                for (int c = 0; c < columnNames.Length; c++)
                {
                    if (c > 0) { sbCols.Append(","); sbVals.Append(","); }
                    sbCols.Append(columnNames[c]);
                    sbVals.Append("?");
                }
                sbCols.Append(")"); sbVals.Append(")");

                // One positional '?' placeholder is built per entry in columnNames. The parameters
                // below are added in the same order because ODBC binds them by position.
                da.InsertCommand = new OdbcCommand(sbCols.ToString() + sbVals.ToString(), conn, tran);
                for (int c = 0; c < columnNames.Length; c++)
                {
                    // Each parameter reads the source column with the same name and is sent as
                    // NVarChar up to 4000, so tempTableDef's column types decide any conversion.
                    da.InsertCommand.Parameters.Add(columnNames[c], OdbcType.NVarChar, 4000, columnNames[c]);
                }
                // DataAdapter.Update inserts only rows whose RowState is Added. Rows that are
                // unchanged or modified are not copied into the temp table.
                da.Update(sourceData);
            }

            using (OdbcCommand updateCmd = new OdbcCommand(dmlStatement, conn, tran))
            {
                updateCmd.CommandTimeout = 0;
                updateCmd.ExecuteNonQuery();
            }

            using (OdbcCommand dropCmd = new OdbcCommand("DROP TABLE " + tempTableName, conn, tran))
            {
                dropCmd.CommandTimeout = 0;
                dropCmd.ExecuteNonQuery();
            }
        }
    }
}
