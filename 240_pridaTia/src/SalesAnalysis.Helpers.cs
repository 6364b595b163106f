/*
 * Holds the sales-analysis page's filter strings and helper objects, and handles two control
 * events. The checkbox handler rewrites the session string under "prSalesanalysisLoad", and the
 * export dropdown sets a flag and then runs btnGenrate_Click. NewMethodInclause builds ODBC
 * placeholder lists whose parameters go onto the shared lookupCommand. InsertTimeStamp writes one
 * where clause row on its own connection inside a transaction. SalesAnalysisload uses
 * mainConnection twice: it first reads the user's area and then fills the ddlValue list from a
 * stored procedure.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;

namespace pridaTia
{

    public partial class SalesAnalysis : System.Web.UI.Page
    {
        private string areaViewId = "";
        private DataSet categoryDataSet = new DataSet();
        GenClass genObj = new GenClass();
        Report Move = new Report();
        DataTable dataTable = new DataTable();
        DataTable newDataTable = new DataTable();
        DataTable dtCompanyMaster = new DataTable();
        /// <summary>
        /// Read once when the page object is built. A missing key gives null, which
        /// Convert.ToBoolean turns into false, while text that is not a boolean throws
        /// FormatException.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        GenClass insertStamp = new GenClass();
        private string tempRowGroup = "", tempColGroup = "";
        protected string tempRowGroup1 = "", tempColGroup1 = "";
        protected string listItem = "", strLstRowColCheck = "";
        protected string Custfilter = "";
        protected string ProductTreeWhereInfo = string.Empty;
        protected string Area = "";
        protected string District = "";
        protected string State = "";
        protected string Country = "";
        protected string Subzone = "";
        protected string Zone = "";
        protected string UId = "";
        protected string brand = "";
        protected string flavour = "";
        protected string itemsize = "";
        protected string itemtype = "";
        protected string itemclass = "";
        protected string itemgroup = "";
        protected string item = "";
        protected string Branch = "";
        protected string Custgrp = "";
        protected string custClass = "";
        protected string Division = "";
        protected string distarea = "";
        protected string arealevel = "";
        protected string custarea = "";
        protected string LicenceType = "";
        protected string Salesman = "";
        protected string Distributor = "";
        protected string FirmName = "";
        protected string DistributorGroup = "";
        protected string Party = "";
        protected string Manager = "";
        protected string UOM = "";
        protected string DistERPCode = "";
        protected string ItemAlias = "";
        protected string Year = "";
        protected string Month = "";
        protected string Day = "";
        protected string CompanyName = string.Empty;
        protected string CompanyID = string.Empty;
        protected string ItemSubGroup = "";
        protected string mySession = "";
        protected string orderBy = ""; protected string strVal = "";
        protected string FRDT = "";
        protected string TODT = "";
        Export exp = new Export();
        protected string strUserTypeWiseUOM = string.Empty;
        GenClass objGen = new GenClass();
        private Report reportHelper = new Report();
        private string strFavId = "", strAreaReportingName = string.Empty;
        protected void chkIncludeDateValidation_CheckedChanged(object sender, EventArgs e)
        {
            // When access is denied the handler returns before reading or writing the session, so
            // the stored string keeps its old state.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // If the session entry is absent, EndsWith throws NullReferenceException, which
                // the catch below logs.
                string strNewSession = (string)Session["prSalesanalysisLoad"];
                // The old state: the new checkbox state where the stored string already ends with
                // it (the replace below then changes nothing), else the opposite one.
                string strOldVal = (strNewSession.EndsWith(chkIncludeDateValidation.Checked.ToString()) ? chkIncludeDateValidation.Checked : !chkIncludeDateValidation.Checked).ToString();
                // Replace swaps every occurrence of the old text, not only the ending. For
                // example, "x,True" with the box now unchecked does not end with "False", so the
                // old value is "True" and the result is "x,False".
                strNewSession = strNewSession.Replace(strOldVal, chkIncludeDateValidation.Checked.ToString());
                Session["prSalesanalysisLoad"] = strNewSession;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAnalysis page, chkIncludeDateValidation_CheckedChanged function", ex.Message);
            }
        }
        protected void ddlExport_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Either the visible text or the value selects the path: "2" is Excel and "3" is
                // CSV. Any other choice does nothing.
                if (ddlExport.SelectedItem.Text == "Export To Excel" || ddlExport.SelectedValue == "2")
                {
                    // The flag is set before the call so that btnGenrate_Click sees it in the same
                    // request.
                    IsDirectExport = true;
                    btnGenrate_Click(null, null);
                    // Resetting to "1" means that picking the same export again changes the
                    // selection, so the change event fires again.
                    ddlExport.SelectedValue = "1";
                }
                else if (ddlExport.SelectedItem.Text == "Export To CSV" || ddlExport.SelectedValue == "3")
                {
                    IsDirectExportToCSV = true;
                    btnGenrate_Click(null, null);
                    ddlExport.SelectedValue = "1";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAnalysis page, ddlExport_SelectedIndexChanged", ex.Message);
            }
        }
        System.Text.StringBuilder query1 = new System.Text.StringBuilder();
        System.Text.StringBuilder queryParam1 = new System.Text.StringBuilder();
        protected string strIsAutoCompleteValueControl = string.Empty;
        /// <summary>
        /// Appends one "?," per array element and adds a matching parameter named obj plus the
        /// index. For example, obj "brand" with three values gives "?,?,?," and brand0 to brand2.
        /// The text ends with a trailing comma. ODBC binds by position, so these placeholders must
        /// sit where lookupCommand expects its parameters in that order. An empty array appends and
        /// adds nothing.
        /// </summary>
        private void NewMethodInclause(System.Text.StringBuilder queryParam, object[] arr, string obj, OdbcType type)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                queryParam.Append("?,");
                lookupCommand.Parameters.Add(new OdbcParameter(obj + i, type)).Value = arr[i];
            }
        }
        /// <summary>
        /// Uses its own connection rather than mainConnection and commits a single insert of Id and
        /// the trimmed WhereClause. A null WhereClause makes Trim throw NullReferenceException,
        /// which is not an OdbcException, so it is not caught here, although the finally block
        /// still closes the connection.
        /// </summary>
        public void InsertTimeStamp(String ConnectionString, string Id, string WhereClause)
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, InsertTimeStamp Function";
            // These session entries mark how far the method got, so a failure can be traced to a
            // step.
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            OdbcConnection myCon = new OdbcConnection();
            OdbcCommand myCom = new OdbcCommand();
            OdbcTransaction myTra = null;
            try
            {
                myCon.ConnectionString = ConnectionString;
                myCon.Open();
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                myTra = myCon.BeginTransaction();
                myCom.Connection = myCon;
                myCom.Transaction = myTra;

                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
                string strInsInsuranceTypeAdd = "Insert Into STOREDPROCEDUREWHERECLAUSE (Id,WhereClause) Values(?,?)";
                myCom.CommandText = (strInsInsuranceTypeAdd);
                myCom.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Id;
                myCom.Parameters.Add(new OdbcParameter("WhereClause", OdbcType.NVarChar)).Value = WhereClause.Trim();
                myCom.ExecuteNonQuery();
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                myTra.Commit();
            }
            catch (OdbcException myException)
            {
                exp.WriteToLog("GenClass Class, InsertTimeStamp Function", myException.ToString());
                // myTra is still null when Open fails, and then there is nothing to roll back.
                if (myTra != null)
                {
                    myTra.Rollback();
                }
                // After logging and rollback the exception is swallowed, so callers see no
                // failure.
                Console.WriteLine(myException.Message.ToString());
            }
            finally
            {

                    // The connection is closed after both success and a caught failure, and only
                    // if Open succeeded.
                    if (myCon.State == ConnectionState.Open)
                    {
                        myCon.Close();
                    }

            }

        }
        public void SalesAnalysisload()
        {
            try
            {
                // The first step reads the login user's AreaId. A user with no row makes
                // ExecuteScalar return null, and that null is then sent as "".
                OdbcCommand cmdArea = new OdbcCommand("select AreaId from UserMaster where id=?", mainConnection);
                cmdArea.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId ?? "";
                if (mainConnection.State == System.Data.ConnectionState.Closed)
                {
                    mainConnection.Open();
                }
                strAreaId = (string)cmdArea.ExecuteScalar();
                // The connection is closed between the two steps and reopened below only if it is
                // closed.
                mainConnection.Close();
                query = "";
                // The procedure takes seven arguments. The fourth and seventh are literal empty
                // strings, and the five placeholders bind by position in the order the parameters
                // are added below.
                query = "Exec [prSalesanalysisLoad] ?,?,?,'',?,?,''";
                daCriteria = new OdbcDataAdapter(query, mainConnection);
                daCriteria.SelectCommand.Parameters.Add(new OdbcParameter("LoginId", OdbcType.VarChar)).Value = strLoginId ?? "";
                daCriteria.SelectCommand.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = strAreaId ?? "";
                daCriteria.SelectCommand.Parameters.Add(new OdbcParameter("Division", OdbcType.VarChar)).Value = strSelDevision ?? "";
                daCriteria.SelectCommand.Parameters.Add(new OdbcParameter("IncludeDateValidation", OdbcType.Bit)).Value = chkIncludeDateValidation.Checked;
                daCriteria.SelectCommand.Parameters.Add(new OdbcParameter("Criteria", OdbcType.VarChar)).Value = ddlCriteria.SelectedValue ?? "";
                // A timeout of 0 removes the time limit, so a slow procedure blocks the request
                // until it finishes.
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                if (mainConnection.State == System.Data.ConnectionState.Closed)
                    mainConnection.Open();

                daCriteria.Fill(dsCriteria);
                mainConnection.Close();
                // The list is rebound only when the first result table has rows. Otherwise
                // ddlValue keeps whatever items it had.
                if (dsCriteria.Tables.Count > 0)
                {
                    if (dsCriteria.Tables[0].Rows.Count > 0)
                    {
                        ddlValue.DataSource = dsCriteria.Tables[0];
                        ddlValue.DataTextField = "Name";
                        ddlValue.DataValueField = "Id";
                        ddlValue.DataBind();
                        // The prompt item is inserted after binding so that it stays first, using
                        // the same text for its value, and becomes the selection.
                        ddlValue.Items.Insert(0, "Select Value");
                        ddlValue.SelectedIndex = 0;
                    }
                }

            }
            catch (OdbcException ex)
            {
                // Only OdbcException is caught here. Other exceptions, such as a bad cast of
                // AreaId, go to the caller.
                exp.WriteToLog("SalesAnalysis.aspx.cs :SalesAnalysisload()", ex.ToString());
            }
        }
    }
}
